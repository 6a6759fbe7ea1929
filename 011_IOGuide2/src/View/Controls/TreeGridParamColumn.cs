/*
 * A DataGrid column for a tree grid whose rows are TreeNode items tagged with an IParam, showing
 * each parameter as text and editing it as a TextBox or ComboBox according to its Representation.
 * The element builders attach the caller-supplied ValueBinding, VisibilityBinding,
 * EnumValueBinding and DisplayValueBinding to each generated element. PrepareCellForEdit seeds the
 * editor, rewriting byte parameters as hex in hex display mode, and hooks a ComboBox selection
 * handler. CommitCellEdit and CancelCellEdit unhook that handler, and commit pushes the edited
 * value back to the source explicitly.
 */
using Common.Controls.TreeGridControl;
using Common.SolmetorParam;
using Common.SolmetorParam.Enumerations;
using IOGuide2.Core;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace IOGuide2.View.Controls
{
    class TreeGridParamColumn : DataGridColumn
    {
        /// <summary>
        /// Defaults to the shared DefaultTextBlockStyle and is applied only to the display
        /// TextBlocks, never to the editors or command cells.
        /// </summary>
        public static readonly DependencyProperty TextBlockStyleProperty = DependencyProperty.Register(
            nameof(TextBlockStyle), typeof(Style), typeof(TreeGridParamColumn),
            new FrameworkPropertyMetadata(DefaultTextBlockStyle));
        /// <summary>
        /// Plain property without coercion or notification, read only when a cell element is
        /// generated; when set, it supplies display text for non-ComboBox parameters in place of
        /// ValueBinding.
        /// </summary>
        public BindingBase DisplayValueBinding { get; set; }
        private BindingBase _valueBinding;
        /// <summary>
        /// Bound to TextBox.Text and ComboBox.SelectedValue in edit mode, and used as the display
        /// text when no DisplayValueBinding is given; a new reference re-coerces IsReadOnly and
        /// SortMemberPath and raises a change notification.
        /// </summary>
        public BindingBase ValueBinding
        {
            get => _valueBinding;
            set
            {
                if (_valueBinding != value)
                {
                    _valueBinding = value;
                    CoerceValue(IsReadOnlyProperty);
                    CoerceValue(SortMemberPathProperty);
                    NotifyPropertyChanged(nameof(ValueBinding));
                }
            }
        }
        private BindingBase _visibilityBinding;
        /// <summary>
        /// Bound to Visibility on every generated TextBlock, TextBox and ComboBox, but not on
        /// command cells.
        /// </summary>
        public BindingBase VisibilityBinding
        {
            get => _visibilityBinding;
            set
            {
                if (_visibilityBinding != value)
                {
                    _visibilityBinding = value;
                    CoerceValue(IsReadOnlyProperty);
                    CoerceValue(SortMemberPathProperty);
                    NotifyPropertyChanged(nameof(VisibilityBinding));
                }
            }
        }
        private BindingBase _enumValueBinding;
        /// <summary>
        /// Gives the display text for ComboBox parameters, whose ValueBinding holds the selected
        /// key rather than the text to show.
        /// </summary>
        public BindingBase EnumValueBinding
        {
            get => _enumValueBinding;
            set
            {
                if (_enumValueBinding != value)
                {
                    _enumValueBinding = value;
                    CoerceValue(IsReadOnlyProperty);
                    CoerceValue(SortMemberPathProperty);
                    NotifyPropertyChanged(nameof(EnumValueBinding));
                }
            }
        }

        /// <summary>
        /// Built on first access, sealed so one instance can be shared by every column, and reused
        /// afterwards.
        /// </summary>
        private static Style defaultTextBoxStyle;
        private static Style defaultComboBoxStyle;
        private static Style defaultTextBlockStyle;
        private static Style defaultButtonTextBoxStyle;

        public static Style DefaultTextBlockStyle
        {
            get
            {
                if (defaultTextBlockStyle == null)
                {
                    Style style = new Style(typeof(TextBlock))
                    {
                        Setters =
                        {
                            new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis),
                            new Setter(FrameworkElement.MarginProperty, new Thickness(4, 0, 4, 0)),
                            new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center)
                        }
                    };
                    style.Seal();
                    defaultTextBlockStyle = style;
                }

                return defaultTextBlockStyle;
            }
        }
        public static Style DefaultTextBoxStyle
        {
            get
            {
                if (defaultTextBoxStyle == null)
                {
                    Style style = new Style(typeof(TextBox))
                    {
                        Setters =
                        {
                            new Setter(Control.BorderThicknessProperty, new Thickness(0)),
                            new Setter(Control.PaddingProperty, new Thickness(2, 0, 2, 0)),
                            new Setter(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center)
                        }
                    };
                    style.Seal();
                    defaultTextBoxStyle = style;
                }

                return defaultTextBoxStyle;
            }
        }
        /// <summary>
        /// Same as the TextBox style, plus horizontal padding of 10 around the ButtonTextBox
        /// button.
        /// </summary>
        public static Style DefaultButtonTextBoxStyle
        {
            get
            {
                if (defaultButtonTextBoxStyle == null)
                {
                    Style style = new Style(typeof(ButtonTextBox))
                    {
                        Setters =
                        {
                            new Setter(Control.BorderThicknessProperty, new Thickness(0)),
                            new Setter(Control.PaddingProperty, new Thickness(2, 0, 2, 0)),
                            new Setter(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                            new Setter(ButtonTextBox.ButtonPaddingProperty, new Thickness(10, 0, 10, 0))
                        }
                    };
                    style.Seal();
                    defaultButtonTextBoxStyle = style;
                }

                return defaultButtonTextBoxStyle;
            }
        }
        public static Style DefaultComboBoxStyle
        {
            get
            {
                if (defaultComboBoxStyle == null)
                {
                    Style style = new Style(typeof(ComboBox))
                    {
                        Setters =
                        {
                            new Setter(Control.BorderThicknessProperty, new Thickness(0))
                        }
                    };
                    style.Seal();
                    defaultComboBoxStyle = style;
                }

                return defaultComboBoxStyle;
            }
        }
        public Style TextBlockStyle
        {
            get => (Style)GetValue(TextBlockStyleProperty);
            set => SetValue(TextBlockStyleProperty, value);
        }

        /// <summary>
        /// Returns null, so no editor exists, for rows that are not TreeNodes, for params that are
        /// not editable, and for other representations such as Command; the Action kinds are edited
        /// as plain text.
        /// </summary>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (dataItem is TreeNode node
                && node.Tag is IParam param
                && param.IsEditable)
            {
                switch (param.Representation)
                {
                    case Representation.TextBox:
                    case Representation.Action:
                    case Representation.ActionRead:
                    case Representation.ActionWrite:
                        return GenerateTextBox();
                    case Representation.ComboBox:
                        return GenerateComboBox(param);
                }
            }

            return null;
        }
        /// <summary>
        /// Category params and non-param rows get an empty cell; Command params get a
        /// CommandTextBlock whose DataContext is the param itself, so none of the column's bindings
        /// apply to it.
        /// </summary>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (dataItem is TreeNode node
                && node.Tag is IParam param
                && !(param is CategoryParam))
            {
                if (param.Representation == Representation.Command)
                {
                    return GenerateCommandTextBlock(param);
                }
                return GenerateTextBlock(param);
            }

            return null;
        }
        /// <summary>
        /// The returned text is the unedited value that the grid passes back to CancelCellEdit.
        /// </summary>
        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            editingElement.Focus();

            if (editingElement is TextBox textBox)
            {
                // In hex mode, a ByteCommParam with an ASCIIConverter has its editor text replaced
                // by HexConvert of ProjectRawValue, with the width taken from the raw value's
                // runtime type: for an int that is Marshal.SizeOf = 4; the source is unchanged
                // until commit.
                if (SingletonBase<DisplayModeManager>.This.DisplayMode == DisplayMode.HexaDecimal)
                {
                    if(textBox.DataContext is TreeNode node)
                    {
                        if (node.Tag is ByteCommParam byteCommParam)
                        {
                            if (byteCommParam.ProjectValueConverter is ASCIIConverter asciiConverter)
                            {
                                textBox.Text = 
                                   asciiConverter.HexConvert(byteCommParam, byteCommParam.ProjectRawValue, Marshal.SizeOf(byteCommParam.ProjectRawValue.GetType()));
                            }
                        }
                    }
                }
                // Captured after the hex rewrite, so cancelling restores the hex form that was
                // shown.
                var oldValue = textBox.Text;

                // An edit started by typing replaces the text with the typed character and puts
                // the caret after it; typing "7" gives "7" with the caret at index 1.
                if (editingEventArgs is TextCompositionEventArgs textArgs)
                {
                    textBox.Text = ConvertTextForEdit(textArgs.Text);
                    textBox.Select(textBox.Text.Length, 0);

                    return oldValue;
                }

                // A mouse click puts the caret at the clicked character; keyboard starts, or a
                // click where no character lies, select all the text instead.
                if (editingEventArgs is MouseButtonEventArgs == false || !PlaceCaretOnTextBox(textBox, Mouse.GetPosition(textBox)))
                {
                    textBox.SelectAll();
                }
                return oldValue;
            }

            // Opens the list at once and subscribes the handler that commits as soon as the user
            // picks another item.
            if (editingElement is ComboBox comboBox)
            {
                comboBox.IsDropDownOpen = true;
                comboBox.SelectionChanged += OnComboBoxSelectionChanged;
                return comboBox.Text;
            }

            return null;
        }

        /// <summary>
        /// Text source priority: EnumValueBinding for ComboBox params, otherwise
        /// DisplayValueBinding if set, otherwise ValueBinding.
        /// </summary>
        private TextBlock GenerateTextBlock(IParam param)
        {
            var element = new TextBlock
            {
                Style = TextBlockStyle,
            };

            ApplyBinding(VisibilityBinding, element, VisibilityProperty);
            if (param.Representation == Representation.ComboBox)
            {
                ApplyBinding(EnumValueBinding, element, TextBlock.TextProperty);
            }
            else if (DisplayValueBinding != null)
            {
                ApplyBinding(DisplayValueBinding, element, TextBlock.TextProperty);
            }
            else
            {
                ApplyBinding(ValueBinding, element, TextBlock.TextProperty);
            }

            return element;
        }
        private CommandTextBlock GenerateCommandTextBlock(IParam param)
        {
            return new CommandTextBlock {
                DataContext = param,
            };
        }
        private TextBox GenerateTextBox()
        {
            var element = new TextBox
            {
                Style = DefaultTextBoxStyle
            };
            ApplyBinding(VisibilityBinding, element, VisibilityProperty);
            ApplyBinding(ValueBinding, element, TextBox.TextProperty);

            return element;
        }
        /// <summary>
        /// Items are key/value pairs: the Key is written through ValueBinding and the Value is
        /// shown.
        /// </summary>
        private ComboBox GenerateComboBox(IParam param)
        {
            var element = new ComboBox
            {
                Style = DefaultComboBoxStyle,
                SelectedValuePath = "Key",
                DisplayMemberPath = "Value"
            };

            // The PriorityBinding takes ProjectEnumSet and falls back to EnumSet only when
            // ProjectEnumSet yields no usable value.
            var binding = new PriorityBinding();
            binding.Bindings.Add(new Binding("ProjectEnumSet") { Source = param });
            binding.Bindings.Add(new Binding("EnumSet") { Source = param });

            ApplyBinding(ValueBinding, element, Selector.SelectedValueProperty);
            ApplyBinding(VisibilityBinding, element, VisibilityProperty);
            ApplyBinding(binding, element, ItemsControl.ItemsSourceProperty);

            return element;
        }

        /// <summary>
        /// A backspace that starts an edit clears the text rather than inserting the control
        /// character.
        /// </summary>
        private string ConvertTextForEdit(string s)
        {
            if (s == "\b")
                s = string.Empty;
            return s;
        }
        /// <summary>
        /// With snapToText false, the index is -1 when the point is not over a character, and the
        /// caller then falls back to selecting all.
        /// </summary>
        private static bool PlaceCaretOnTextBox(TextBox textBox, Point position)
        {
            var characterIndex = textBox.GetCharacterIndexFromPoint(position, false);
            if (characterIndex >= 0)
            {
                textBox.Select(characterIndex, 0);
                return true;
            }
            return false;
        }
        /// <summary>
        /// A null binding clears any binding already on the property instead of leaving it in
        /// place.
        /// </summary>
        private static void ApplyBinding(BindingBase binding, DependencyObject target, DependencyProperty property)
        {
            if (binding != null)
            {
                BindingOperations.SetBinding(target, property, binding);
                return;
            }

            BindingOperations.ClearBinding(target, property);
        }

        /// <summary>
        /// Pushes the edited value to its source before the base commit; when the property has no
        /// binding expression, nothing is written.
        /// </summary>
        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            CleanUpEditingElement(editingElement);

            if (editingElement is TextBoxBase textBox)
            {
                var expression = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
                 expression?.UpdateSource();
            }
            else if (editingElement is ComboBox comboBox)
            {
                var expression = BindingOperations.GetBindingExpression(comboBox, Selector.SelectedValueProperty);
                 expression?.UpdateSource();
            }

            
            return base.CommitCellEdit(editingElement);
        }
        /// <summary>
        /// Only detaches the ComboBox handler; the base method then handles the unedited value.
        /// </summary>
        protected override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
        {
            CleanUpEditingElement(editingElement);
            base.CancelCellEdit(editingElement, uneditedValue);
        }

        /// <summary>
        /// Removes the handler added in PrepareCellForEdit, so a later selection change on this
        /// element cannot trigger another commit.
        /// </summary>
        private void CleanUpEditingElement(FrameworkElement editingElement)
        {
            if (editingElement is ComboBox comboBox)
            {
                comboBox.SelectionChanged -= OnComboBoxSelectionChanged;
            }
        }

        /// <summary>
        /// Commits only when one item replaces another; an initial selection, where
        /// RemovedItems.Count is 0, is ignored, so filling the ComboBox does not end the edit.
        /// </summary>
        private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 && e.AddedItems.Count > 0)
            {
                // Invokes CommitCellEdit()
                DataGridOwner?.CommitEdit();
            }
        }
    }
}
