/*
 * Splits a network address across four digit-only text boxes and keeps them in step with one
 * bindable IPAddress string. Each part setter stores its text and rebuilds IPAddress as the four
 * parts joined by dots. When a part reaches three characters, the setter moves focus to the next
 * box. Any write to IPAddress, from a binding or from those setters, runs OnIPAddressChanged,
 * which splits the string back into the four part fields. The key handlers move the caret across
 * box edges, and the text-input handler drops non-digits.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Common.Controls;

public partial class IPAddressControl : UserControl, INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Raises change notices for the four part properties, which the XAML boxes bind to through a
    /// RelativeSource on this control.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public bool IsReadOnly
    {
        get { return (bool)GetValue(IsReadOnlyProperty); }
        set { SetValue(IsReadOnlyProperty, value); }
    }
    public static readonly DependencyProperty IsReadOnlyProperty =
        DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(IPAddressControl), new PropertyMetadata(false));

    private string ipAddressPart1;

    /// <summary>
    /// The Part1 box writes this on every keystroke, because its binding uses
    /// UpdateSourceTrigger=PropertyChanged.
    /// </summary>
    public string IPAddressPart1
    {
        get => ipAddressPart1;
        set
        {
            UpdateIPAddressPart1(value);
            // Rebuilds the whole address: parts "192", "168", "" and "" give "192.168..". Setting
            // it runs OnIPAddressChanged, which writes the same parts back.
            IPAddress = $"{IPAddressPart1}.{IPAddressPart2}.{IPAddressPart3}.{IPAddressPart4}";
            if (IPAddressPart1.Length == 3) //don't factor in white spaces
            {
                // A full field hands focus on and selects the next box's text, so the next digit
                // typed replaces it.
                Part2.Focus();
                Part2.SelectAll();
            }
        }
    }

    private string ipAddressPart2;

    public string IPAddressPart2
    {
        get => ipAddressPart2;
        set
        {
            UpdateIPAddressPart2(value);
            IPAddress = $"{IPAddressPart1}.{IPAddressPart2}.{IPAddressPart3}.{IPAddressPart4}";
            if (IPAddressPart2.Length == 3)
            {
                Part3.Focus();
                Part3.SelectAll();
            }
        }
    }

    private string ipAddressPart3;

    public string IPAddressPart3
    {
        get => ipAddressPart3;
        set
        {
            UpdateIPAddressPart3(value);
            IPAddress = $"{IPAddressPart1}.{IPAddressPart2}.{IPAddressPart3}.{IPAddressPart4}";
            if (IPAddressPart3.Length == 3)
            {
                Part4.Focus();
                Part4.SelectAll();
            }
        }
    }

    private string ipAddressPart4;

    public string IPAddressPart4
    {
        get => ipAddressPart4;
        set
        {
            UpdateIPAddressPart4(value);
            // The last part has no box after it, so this setter only rebuilds the address and
            // moves no focus.
            IPAddress = $"{IPAddressPart1}.{IPAddressPart2}.{IPAddressPart3}.{IPAddressPart4}";
        }
    }

    public string IPAddress
    {
        get { return (string)GetValue(IPAddressProperty); }
        set { SetValue(IPAddressProperty, value); }
    }
    /// <summary>
    /// Starts empty, and the callback runs only when the stored string actually changes.
    /// </summary>
    public static readonly DependencyProperty IPAddressProperty =
        DependencyProperty.Register(nameof(IPAddress), typeof(string), typeof(IPAddressControl), new PropertyMetadata(string.Empty, OnIPAddressChanged));

    static IPAddressControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(IPAddressControl), new FrameworkPropertyMetadata(typeof(IPAddressControl)));
    }

    public IPAddressControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Treats the digits of all four boxes as one run without dots and selects the single character
    /// at index. With "192" and "168", part1end is 2 and part2end is 5, so index 4 selects offset
    /// 4-2-1=1 in Part2, the "6".
    /// </summary>
    public void Select(int index)
    {
        var part1end = Part1.Text.Length - 1;
        var part2end = part1end + Part2.Text.Length;
        var part3end = part2end + Part3.Text.Length;
        var part4end = part3end + Part4.Text.Length;

        // An empty Part1 makes part1end -1, so index 0 falls through to the next field that holds
        // text.
        if (index >= 0 && index <= part1end)
        {
            Part1.Focus();
            Part1.Select(index, 1);
        }
        else if (index > part1end && index <= part2end)
        {
            Part2.Focus();
            Part2.Select(index - part1end - 1, 1);
        }
        else if (index > part2end && index <= part3end)
        {
            Part3.Focus();
            Part3.Select(index - part2end - 1, 1);
        }
        else if (index > part3end && index <= part4end)
        {
            Part4.Focus();
            Part4.Select(index - part3end - 1, 1);
        }
        else
        {
            Part1.Focus();
            Part1.Select(0, 1);
        }
    }

    private void Part1_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // A period moves to the next field and is marked handled, so it is never typed.
        if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
        {
            Part2.Focus();
            e.Handled = true;
            return;
        }

        // Right arrow at the end of the text enters Part2 at its start. SelectionLength is not
        // checked here.
        if (e.Key == Key.Right && Part1.CaretIndex == Part1.Text.Length)
        {
            Part2.Focus();
            Part2.Select(0, 0);
            e.Handled = true;
            return;
        }

        // Not marked handled, so the Delete key keeps its normal routing after focus moves.
        if (e.Key == Key.Delete && Part1.CaretIndex == Part1.Text.Length)
        {
            Part2.Focus();
            Part2.Select(0, 0);
        }
    }

    private void Part2_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
        {
            Part3.Focus();
            e.Handled = true;
            return;
        }

        // Only an empty selection counts, so Left with text selected stays inside this box and
        // acts on the selection.
        if (e.Key == Key.Left && Part2.CaretIndex == 0 && Part2.SelectionLength == 0)
        {
            Part1.Focus();
            Part1.Select(Part1.Text.Length, 0);
            e.Handled = true;
            return;
        }

        // Backspace at the start moves to the end of Part1 and leaves the event unhandled.
        if (e.Key == Key.Back && Part2.CaretIndex == 0 && Part2.SelectionLength == 0)
        {
            Part1.Focus();
            Part1.Select(Part1.Text.Length, 0);
            return;
        }

        if (e.Key == Key.Right && Part2.CaretIndex == Part2.Text.Length)
        {
            Part3.Focus();
            Part3.Select(0, 0);
            e.Handled = true;
            return;
        }

        if (e.Key == Key.Delete && Part2.CaretIndex == Part2.Text.Length)
        {
            Part3.Focus();
            Part3.Select(0, 0);
        }
    }

    private void Part3_PreviewKeyDown(object sender, KeyEventArgs e)
    {

        if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
        {
            Part4.Focus();
            e.Handled = true;
            return;
        }

        if (e.Key == Key.Left && Part3.CaretIndex == 0 && Part3.SelectionLength == 0)
        {
            Part2.Focus();
            Part2.Select(Part2.Text.Length, 0);
            e.Handled = true;
            return;
        }

        if (e.Key == Key.Back && Part3.CaretIndex == 0 && Part3.SelectionLength == 0)
        {
            Part2.Focus();
            Part2.Select(Part2.Text.Length, 0);
            return;
        }

        if (e.Key == Key.Right && Part3.CaretIndex == Part3.Text.Length)
        {
            Part4.Focus();
            Part4.Select(0, 0);
            e.Handled = true;
            return;
        }

        if (e.Key == Key.Delete && Part3.CaretIndex == Part3.Text.Length)
        {
            Part4.Focus();
            Part4.Select(0, 0);
        }
    }

    private void Part4_PreviewKeyDown(object sender, KeyEventArgs e)
    {

        // Part4 has no period branch, so a typed period there is blocked by
        // IPTextBoxPreviewTextInput instead.
        if (e.Key == Key.Left && Part4.CaretIndex == 0 && Part4.SelectionLength == 0)
        {
            Part3.Focus();
            Part3.Select(Part3.Text.Length, 0);
            e.Handled = true;
            return;
        }

        if (e.Key == Key.Back && Part4.CaretIndex == 0 && Part4.SelectionLength == 0)
        {
            Part3.Focus();
            Part3.Select(Part3.Text.Length, 0);
        }
    }

    private void IPTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Any non-digit in the composed text blocks all of it: "5a" is rejected whole, while "57"
        // passes. The three-digit limit comes from MaxLength in the XAML, not from here.
        var regex = new Regex("[^0-9]+");
        if (regex.IsMatch(e.Text))
        {
            e.Handled = true;
        }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        Part1.Focus();
    }

    /// <summary>
    /// These helpers set a field and send a notice without touching IPAddress. UpdateIPAddress uses
    /// them so that splitting does not write IPAddress again from inside its own change callback.
    /// </summary>
    private void UpdateIPAddressPart1(string? value)
    {
        ipAddressPart1 = value;
        OnPropertyChanged(nameof(IPAddressPart1));
    }
    private void UpdateIPAddressPart2(string? value)
    {
        ipAddressPart2 = value;
        OnPropertyChanged(nameof(IPAddressPart2));
    }
    private void UpdateIPAddressPart3(string? value)
    {
        ipAddressPart3 = value;
        OnPropertyChanged(nameof(IPAddressPart3));
    }
    private void UpdateIPAddressPart4(string? value)
    {
        ipAddressPart4 = value;
        OnPropertyChanged(nameof(IPAddressPart4));
    }

    /// <summary>
    /// Splits on dots and fills the fields in order. "10.0.1" gives "10", "0", "1" and an empty
    /// Part4, and any parts after the fourth are ignored.
    /// </summary>
    internal void UpdateIPAddress(string? ipAddress)
    {
        if (!string.IsNullOrEmpty(ipAddress))
        {
            string[] parts = ipAddress.Split('.');

            // Each part is cut to its first three characters, so "1234.5" yields "123" and "5",
            // with the last two fields empty.
            UpdateIPAddressPart1(parts.Length > 0 ? parts[0].Substring(0, Math.Min(parts[0].Length, 3)) : string.Empty);
            UpdateIPAddressPart2(parts.Length > 1 ? parts[1].Substring(0, Math.Min(parts[1].Length, 3)) : string.Empty);
            UpdateIPAddressPart3(parts.Length > 2 ? parts[2].Substring(0, Math.Min(parts[2].Length, 3)) : string.Empty);
            UpdateIPAddressPart4(parts.Length > 3 ? parts[3].Substring(0, Math.Min(parts[3].Length, 3)) : string.Empty);
        }
        else
        {
            // A null or empty address clears all four fields.
            UpdateIPAddressPart1(string.Empty);
            UpdateIPAddressPart2(string.Empty);
            UpdateIPAddressPart3(string.Empty);
            UpdateIPAddressPart4(string.Empty);
        }
    }

    public static void OnIPAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is IPAddressControl control)
        {
            // A null new value is not a string, so it leaves the four fields as they were.
            if (e.NewValue is string newValue)
            {
                control.UpdateIPAddress(newValue);
            }
        }
    }
}
