/*
 * Holds the per-module results of a pass over an ordered list of IO configurators that share one
 * network adapter. Calculate takes running totals by ref: size, input and output lengths, power
 * sums, the carried field voltage, the redundancy flag and the temperature channel. Calling it on
 * each entry in list order therefore leaves every instance with a snapshot of the totals at its
 * position. CalculateTotal then replaces the supply and dissipation totals with those of the
 * configurator that ModuleUtility picks for this one. Validate turns those stored values into
 * IOValidationCodes flags, so it gives meaningful results only after both steps.
 * ApplyConfiguration hands the finished instance to its IO.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IOGuide2.Core.Models;

/// <summary>
/// Represents an IO model in <see cref="ISolmetorModule"/> types and provides methods for configuration.
/// </summary>
public class IOConfigurator : Validatable<IOValidationCodes>
{
    #region property
    /// <summary>
    /// Gets the <see cref="SolmetorNA"/> instance.
    /// </summary>
    public SolmetorNA NA { get; }
    /// <summary>
    /// Gets the <see cref="SolmetorIO"/> instance.
    /// </summary>
    public SolmetorIO IO { get; }
    /// <summary>
    /// Gets the power dissipation value calculated during configuration.
    /// </summary>
    public int PowerDissipation { get; private set; }
    /// <summary>
    /// Gets the total power supply value calculated during configuration.
    /// </summary>
    public int TotalPowerSupply { get; private set; }
    /// <summary>
    /// Gets the total power dissipation value calculated during configuration.
    /// </summary>
    public int TotalPowerDissipation { get; private set; }
    /// <summary>
    /// Gets the power value before the field power metric was calculated.
    /// </summary>
    public int BeforeFieldPower { get; private set; }
    /// <summary>
    /// Gets the input parameter address value calculated during configuration.
    /// </summary>
    public int InputAddress { get; private set; }
    /// <summary>
    /// Gets the output parameter address value calculated during configuration.
    /// </summary>
    public int OutputAddress { get; private set; }
    /// <summary>
    /// Gets the input parameter addresses value calculated during configuration.
    /// </summary>
    public int[] InputAddresses { get; private set; }
    /// <summary>
    /// Gets the output parameter addresses value calculated during configuration.
    /// </summary>
    public int[] OutputAddresses { get; private set; }
    /// <summary>
    /// Gets the first temperature controller channel calculated during configuration.
    /// </summary>
    public int TempControllerChannel { get; private set; }
    #endregion

    #region constructor
    /// <summary>
    /// Ties one IO module to the adapter it is checked against; a null for either argument throws.
    /// </summary>
    internal IOConfigurator(SolmetorNA na, SolmetorIO io)
    {
        NA = na ?? throw new ArgumentNullException(nameof(na));
        IO = io ?? throw new ArgumentNullException(nameof(io));
    }
    #endregion

    #region method
    /// <summary>
    /// Run this after the calculation steps, so the addresses and power values this instance
    /// exposes are already filled in.
    /// </summary>
    internal void ApplyConfiguration()
    {
        IO.ApplyConfigurator(this);
    }
    #endregion

    #region configuration
    /// <summary>
    /// Called when power is configured before <see cref="IO"/> .
    /// </summary>
    internal void Calculate(IList<IOConfigurator> ioConfigurators, List<PowerStatus> powerCombinations, bool isolated, ref float width, ref float height, ref float length,
                            ref int inputLength, ref int outputLength, ref int powerDissipation, ref int powerSupply, ref int fieldPower, ref int powerCount, ref bool skipCheckRedundancy,
                            ref int tempControllerChannel)
    {
        // The five steps read and advance separate accumulators, so their order here has no effect
        // on the results.
        CalculateModuleSize(IO, ref width, ref height, ref length);
        CalculateCurrentPower(ioConfigurators, isolated, ref powerDissipation, ref powerSupply, ref fieldPower, ref powerCount, ref skipCheckRedundancy, powerCombinations);
        CalculateInputAddress(IO, ref inputLength);
        CalculateOutputAddress(IO, ref outputLength);
        CalculateTempControllerChannel(IO, ref tempControllerChannel);
    }

    /// <summary>
    /// Calculates power after configuration <see cref="IO"/> .
    /// </summary>
    internal void CalculateTotal(IList<IOConfigurator> ioConfigurators, bool isolated)
    {
        CalculateTotalPower(ioConfigurators, isolated);
    }

    internal void Validate(IList<IOConfigurator> ioConfigurators)
    {
        if (!IO.NonIDType)
        {
            // Converts the list position into a 1-based count of ID-type modules by subtracting
            // the NonIDType entries that come before this one. Example: at index 3 with one such
            // entry before it, 3 - 1 + 1 = 3. If this instance is not in the list, IndexOf gives
            // -1 and the result is 0.
            var index = ioConfigurators.IndexOf(this);
            index -= ioConfigurators.Take(index).Where(x => x.IO.NonIDType).Count();
            index++;

            // Flags the first ID-type module when NA.FieldPowerCutoffNext is set and
            // IO.FieldPowerCutoffBefore is not.
            if (index == 1 && NA.FieldPowerCutoffNext && !IO.FieldPowerCutoffBefore)
                ValidationError |= IOValidationCodes.InvalidFirstDistributor;
            // A module with its own voltage must match the voltage carried in from earlier modules
            // unless it cuts off before itself. A BeforeFieldPower of -1, which follows a module
            // with FieldPowerFreeNext, disables this check.
            if (IO.FieldPower.Voltage > 0 && !IO.FieldPowerCutoffBefore && IO.FieldPower.Voltage != BeforeFieldPower && BeforeFieldPower != -1)
                ValidationError |= IOValidationCodes.InvalidFieldPowerAction;
            // Compares the running dissipation at this position with TotalPowerSupply. After
            // CalculateTotal, TotalPowerSupply holds the total taken from the chosen configurator,
            // not the running value.
            if (PowerDissipation > TotalPowerSupply)
                ValidationError |= IOValidationCodes.MaxPowerExceeded;
            // Example: with MaxExpansion 4, the fifth ID-type module is flagged.
            if (index > NA.MaxExpansion)
                ValidationError |= IOValidationCodes.MaxIOExpansionExceeded;
        }

        // This check applies to NonIDType modules too. Flags are only OR-ed in; this method clears
        // none.
        if (NA.RepositoryValue.Series.Category != IO.RepositoryValue.NASeriesCategory)
            ValidationError |= IOValidationCodes.UnexpectedIO;
    }

    /// <summary>
    /// Stores the channel at which this module's temperature controllers start, then advances the
    /// shared counter by the number of its TempControllerComponent items. Example: a counter of 2
    /// and three such components stores 2 and leaves 5.
    /// </summary>
    private void CalculateTempControllerChannel(SolmetorIO io, ref int tempControllerChannel)
    {
        TempControllerChannel = tempControllerChannel;
        if (io.Components != null)
        {
            tempControllerChannel += io.Components.OfType<TempControllerComponent>().Count();
        }
    }

    /// <summary>
    /// Width and height keep the largest value seen, while length is the sum over modules. Example:
    /// lengths 12 and 15 give 27, and widths 12 and 15 give 15. A module without ModuleSize leaves
    /// all three unchanged.
    /// </summary>
    private void CalculateModuleSize(SolmetorIO io, ref float width, ref float height, ref float length)
    {
        if (io.ModuleSize != null)
        {
            if (width < io.ModuleSize.Width)
                width = io.ModuleSize.Width;
            if (height < io.ModuleSize.Height)
                height = io.ModuleSize.Height;

            length += io.ModuleSize.Length;
        }
    }

    private void CalculateCurrentPower(IList<IOConfigurator> ioConfigurators, bool isolated, ref int powerDissipation,
                                       ref int powerSupply, ref int fieldPower, ref int powerCount, ref bool skipCheckRedundancy, List<PowerStatus> powerCombinations)
    {
        if (!IO.NonIDType)
        {
            // A positive PowerExpansion marks a module that adds to the supply.
            var expansion_power = IO.PowerExpansion > 0;
            // In isolated mode each supplying module restarts the running supply and dissipation
            // at zero before its own values are added.
            if (isolated && expansion_power)
            {
                powerSupply = 0;
                powerDissipation = 0;
            }

            // Pairing is checked only when not isolated, when the module allows redundancy, and
            // when the previous module did not just open a pair. The second member of a pair
            // therefore falls to the else branch, which clears the flag.
            if (!skipCheckRedundancy && !isolated && IO.AllowPowerRedundancy)
            {
                // A null next item leaves isNextPrimary null, and null matches neither pairing
                // case.
                var isNextPrimary = ioConfigurators.GetNextItem(this)?.IO.IsPrimaryPower;

                bool isRedundantPair = false;
                // A pair is two adjacent modules whose IsPrimaryPower values are true and false,
                // in either order; a null on either side never pairs.
                if (IO.IsPrimaryPower == true && isNextPrimary == false)
                {
                    isRedundantPair = true;
                }
                else if (IO.IsPrimaryPower == false && isNextPrimary == true)
                {
                    isRedundantPair = true;
                }

                if (isRedundantPair)
                {
                    // The first member of a pair adds no supply and no powerCount. Only the second
                    // member, handled through the else branch, can add its PowerExpansion.
                    expansion_power = false;
                    skipCheckRedundancy = true;
                    powerCombinations.Add(PowerStatus.Redundancy);
                }
                else
                {
                    // An unpaired module is recorded as Primary or Expansion according to its own
                    // flag; a null IsPrimaryPower records nothing.
                    if (IO.IsPrimaryPower == true)
                    {
                        powerCombinations.Add(PowerStatus.Primary);
                    }
                    else if (IO.IsPrimaryPower == false)
                    {
                        powerCombinations.Add(PowerStatus.Expansion);
                    }
                }
            }
            else
            {
                // Clearing the flag here lets the module after a completed pair start a new one.
                skipCheckRedundancy = false;
            }

            if (expansion_power)
            {
                powerSupply += IO.PowerExpansion;
                powerCount++;
            }

            // Dissipation is added for every ID-type module, including both members of a pair.
            powerDissipation += IO.IOPowerDissipation;

            // These snapshots include this module's own contribution. BeforeFieldPower is taken
            // before this module changes the carried voltage.
            TotalPowerSupply = powerSupply;
            PowerDissipation = powerDissipation;
            BeforeFieldPower = fieldPower;
            // A module with its own voltage sets the voltage carried forward. FieldPowerFreeNext
            // replaces it with -1 so the next module's voltage check is skipped.
            fieldPower = IO.FieldPower.Voltage > 0 ? IO.FieldPower.Voltage : fieldPower;
            if (IO.FieldPowerFreeNext)
                fieldPower = -1;
        }
        else
        {
            // NonIDType modules copy the current totals without changing any accumulator or the
            // redundancy flag.
            TotalPowerSupply = powerSupply;
            PowerDissipation = powerDissipation;
            BeforeFieldPower = fieldPower;
        }
    }

    /// <summary>
    /// Records where this module's input data starts and the bit offset of each input child, then
    /// advances the running length by InputLength. Example: inputLength 10 with InputLength 4
    /// stores 10 and leaves 14. Children without StructEntryInfo get offset 0. NonIDType modules
    /// and modules without Input leave both properties untouched.
    /// </summary>
    private void CalculateInputAddress(SolmetorIO io, ref int inputLength)
    {
        if (!io.NonIDType && io.Input != null)
        {
            InputAddress = inputLength;
            InputAddresses = new int[io.Input.Children.Count];
            for (int i = 0; i < io.Input.Children.Count; i++)
            {
                InputAddresses[i] = io.Input.Children[i].StructEntryInfo?.BitOffset ?? 0;
            }

            inputLength += io.InputLength;
        }
    }

    private void CalculateOutputAddress(SolmetorIO io, ref int outputLength)
    {
        if (!io.NonIDType && io.Output != null)
        {
            // Output addresses start after a base of 4096. The first output module gets 4096, and
            // one placed after 8 output units gets 4104.
            OutputAddress = 4096 + outputLength;
            OutputAddresses = new int[io.Output.Children.Count];
            for (int i = 0; i < io.Output.Children.Count; i++)
            {
                OutputAddresses[i] = io.Output.Children[i].StructEntryInfo?.BitOffset ?? 0;
            }

            outputLength += io.OutputLength;
        }
    }

    /// <summary>
    /// Copies supply and dissipation from the configurator that GetLastDistributedIOConfigurator
    /// returns, overwriting the running TotalPowerSupply set in CalculateCurrentPower.
    /// </summary>
    private void CalculateTotalPower(IList<IOConfigurator> ioConfigurators, bool isolated)
    {
        var last = ModuleUtility.GetLastDistributedIOConfigurator(ioConfigurators, this, isolated);
        TotalPowerSupply = last.TotalPowerSupply;
        TotalPowerDissipation = last.PowerDissipation;
    }
    #endregion
}
