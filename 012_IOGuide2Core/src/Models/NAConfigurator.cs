/*
 * Plans one network-adapter station. Configuration wraps each I/O module in an IOConfigurator,
 * then runs Calculate before Validate, because the checks read the sizes, power figures and
 * power-module sequence that Calculate stores. Calculate walks the modules in list order, passing
 * running totals by ref to each IOConfigurator and letting them append to the shared
 * PowerCombinations list, then gives every configurator a second pass over the full list. Each
 * check only ORs a flag into ValidationError, and module cautions are gathered into one sorted
 * message.
 */
using IOGuide2.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public class NAConfigurator : Validatable<NAValidationCodes>
    {
        /// <summary>
        /// Power-module sequences accepted for a non-Dual adapter that supplies no I/O current.
        /// PowerCombinations must equal one entry element by element, so Expansion then Redundancy
        /// fails while Redundancy then Expansion passes.
        /// </summary>
        public static readonly PowerStatus[][] NormalCombination = new[]
{
            new[] { PowerStatus.Expansion },
            new[] { PowerStatus.Primary },
            new[] { PowerStatus.Redundancy },
            new[] { PowerStatus.Expansion, PowerStatus.Expansion },
            new[] { PowerStatus.Redundancy, PowerStatus.Expansion },
        };

        /// <summary>
        /// Used when the adapter supplies I/O current. Calculate then seeds PowerCombinations with
        /// Expansion for the adapter, which is why every entry starts with Expansion.
        /// </summary>
        public static readonly PowerStatus[][] EconomicCombination = new[]
        {
            new[] { PowerStatus.Expansion },
            new[] { PowerStatus.Expansion, PowerStatus.Expansion },
            new[] { PowerStatus.Expansion, PowerStatus.Primary },
        };

        /// <summary>
        /// Checked for Dual adapters before the CurrentForIO test, so a Dual adapter never falls
        /// back to the other tables.
        /// </summary>
        public static readonly PowerStatus[][] DualCombination = new[]
        {
            new[] { PowerStatus.Redundancy },
            new[] { PowerStatus.Redundancy, PowerStatus.Expansion },
        };

        public SolmetorNA NA { get; }

        public List<IOConfigurator> IOConfigurators { get; }

        public bool PowerIsolated { get; private set; }

        public int InputSize { get; private set; }

        public int OutputSize { get; private set; }

        public int PowerModuleCount { get; private set; }

        public int PowerDissipation { get; private set; }

        public int TotalPowerSupply { get; private set; }

        public int TotalPowerDissipation { get; private set; }

        public Dimension TotalModuleSize { get; private set; }

        public string CautionMessage { get; private set; }

        public List<PowerStatus> PowerCombinations { get; }

        /// <summary>
        /// The only way to build an instance, since the constructor is private; the returned object
        /// already holds its totals and validation flags.
        /// </summary>
        public static NAConfigurator Configuration(SolmetorNA na, IList<SolmetorIO> ioList)
        {
            var configuration = new NAConfigurator(na, ioList);
            configuration.Calculate();
            configuration.Validate();
            return configuration;
        }

        private NAConfigurator(SolmetorNA na, IList<SolmetorIO> ioList)
        {
            NA = na ?? throw new ArgumentNullException(nameof(na));
            PowerCombinations = new List<PowerStatus>();
            IOConfigurators = new List<IOConfigurator>();

            // Keeps the order of ioList, which decides the running totals and which modules count
            // as first and last in ValidatePowerPosition.
            foreach (var io in ioList)
            {
                IOConfigurators.Add(new IOConfigurator(NA, io));
            }
        }

        private void Calculate()
        {
            PowerIsolated = NA.RepositoryValue.Series.PowerIsolated;

            var inputSize = 0;
            var outputSize = 0;
            var skipCheckRedundancy = false;

            var powerDissipation = NA.IOPowerDissipation;
            var totalPowerSupply = NA.CurrentForIO;
            var fieldPower = -1;

            // The adapter itself counts as a power source when it supplies I/O current, matching
            // the Expansion entry added below.
            var powerCount = NA.CurrentForIO > 0 ? 1 : 0;
            var tempControllerChannel = 0;

            var totalWidth = NA.ModuleSize.Width;
            var totalHeight = NA.ModuleSize.Height;
            var totalLength = NA.ModuleSize.Length;

            var caution = new Dictionary<string, string>();

            PowerCombinations.Clear();
            if (NA.CurrentForIO > 0) PowerCombinations.Add(PowerStatus.Expansion);

            foreach (var x in IOConfigurators)
            {
                var io = x.IO;
                // Cautions are keyed by the formatted name and revision. The first module with a
                // given key supplies the text, so repeats of the same module give one line.
                if (io.Caution != null)
                {
                    var ioName = ModuleUtility.ToFormattedString(io.Name, io.CompatibleRevision);
                    if (!caution.TryGetValue(ioName, out _))
                    {
                        caution.Add(ioName, x.IO.Caution);
                    }
                }

                // Each module receives the ID-type modules (NonIDType excluded), the shared
                // PowerCombinations list and every accumulator by ref, so totals flow from one
                // module into the next in list order.
                x.Calculate(IOConfigurators.Where(y => !y.IO.NonIDType).ToList(), PowerCombinations, PowerIsolated, ref totalWidth, ref totalHeight, ref totalLength, ref inputSize, ref outputSize, ref powerDissipation, ref totalPowerSupply, ref fieldPower, ref powerCount, ref skipCheckRedundancy, ref tempControllerChannel);
            }

            // Runs only after every module has added to the running totals, so each configurator
            // sees the full list.
            foreach (var configurator in IOConfigurators)
            {
                configurator.CalculateTotal(IOConfigurators, PowerIsolated);
            }

            CautionMessage = GetCautionMessage(caution);

            TotalModuleSize = new Dimension(totalWidth, totalHeight, totalLength);
            InputSize = inputSize;
            OutputSize = outputSize;
            PowerModuleCount = powerCount;
            UpdateTotalPower(PowerIsolated);
        }

        private void Validate()
        {
            ValidateIOSize();
            ValidateIOError();
            ValidatePower();
            ValidatePowerConfiguration(PowerIsolated, PowerModuleCount, PowerCombinations);
        }

        private void ValidateIOError()
        {
            foreach (var configurator in IOConfigurators)
            {
                configurator.Validate(IOConfigurators);
                // One failing module is enough to set IOValidationError.
                if (configurator.HasValidationError) ValidationError |= NAValidationCodes.IOValidationError;
            }
        }

        private void ValidatePower()
        {
            // PowerDissipation here is the adapter's IOPowerDissipation, stored by
            // UpdateTotalPower; exceeding the supply sets MaxPowerExceeded.
            if (PowerDissipation > TotalPowerSupply)
            {
                ValidationError |= NAValidationCodes.MaxPowerExceeded;
            }

            // Zero or negative supply means no source powers the I/O modules.
            if (!(TotalPowerSupply > 0))
            {
                ValidationError |= NAValidationCodes.IOPowerSupplyRequired;
            }
        }

        private void ValidatePowerConfiguration(bool powerIsolated, int powerCount, List<PowerStatus> powerCombinations)
        {
            // Sequence and position rules apply only when the project enables them and the series
            // is not power-isolated.
            if (NA?.Project?.PowerModuleConfigurationValidation == true && !powerIsolated)
            {
                // Both failures set the same flag, and position is checked only once the sequence
                // matches.
                if (!ValidatePowerCombination(powerCombinations))
                {
                    ValidationError |= NAValidationCodes.PowerConfigurationError;
                }
                else if (!ValidatePowerPosition(powerCount))
                {
                    ValidationError |= NAValidationCodes.PowerConfigurationError;
                }
                else
                {
                    // do nothing
                }
            }
        }

        private bool ValidatePowerPosition(int powerCount)
        {
            // Only ID-type modules count, and with none the rule passes. Example: powerCount 2
            // with CurrentForIO 0 requires both the first and the last ID-type module to be power
            // expansion modules, while with CurrentForIO above 0 only the last is checked.
            var configurators = IOConfigurators.Where(x => !x.IO.NonIDType);
            if (configurators.Count() > 0)
            {
                IOConfigurator configurator;
                if (powerCount > 0)
                {
                    if (NA.CurrentForIO <= 0 && (configurator = configurators.FirstOrDefault()) != null)
                    {
                        if (!configurator.IO.IsPowerExpansionIO) return false;
                    }
                }
                if (powerCount > 1)
                {                    
                    if ((configurator = configurators.LastOrDefault()) != null)
                    {
                        if (!configurator.IO.IsPowerExpansionIO) return false;
                    }
                }
            }
            return true;
        }

        private bool ValidatePowerCombination(List<PowerStatus> powerCombinations)
        {
            if (NA.Type == NetworkAdapterType.Dual)
            {
                if (!DualCombination.Any(x => x.SequenceEqual(powerCombinations))) return false;
            }
            else if (NA.CurrentForIO > 0)
            {
                if (!EconomicCombination.Any(x => x.SequenceEqual(powerCombinations))) return false;
            }
            else
            {
                if (!NormalCombination.Any(x => x.SequenceEqual(powerCombinations))) return false;
            }

            return true;
        }

        private void ValidateIOSize()
        {
            // Hands the data-size check to the adapter's MaxDataSize, passing this configurator.
            NA.MaxDataSize.Validate(this);
        }

        private void UpdateTotalPower(bool powerIsolated)
        {
            // Supply and total dissipation come from the last distributed configurator. With none,
            // they fall back to the adapter's CurrentForIO and IOPowerDissipation.
            var configurator = ModuleUtility.GetLastDistributedIOConfigurator(IOConfigurators, null, powerIsolated: powerIsolated);
            PowerDissipation = NA.IOPowerDissipation;
            TotalPowerSupply = configurator?.TotalPowerSupply ?? NA.CurrentForIO;
            TotalPowerDissipation = configurator?.PowerDissipation ?? PowerDissipation;
        }

        private string GetCautionMessage(Dictionary<string, string> dictionary)
        {
            if (dictionary.Any())
            {
                // Sorted by module key, with one "name: caution" line each; returns null when no
                // module has a caution.
                return string.Join(Environment.NewLine, dictionary.OrderBy(x => x.Key).Select(x => x.Key + ": " + x.Value).ToArray());
            }
            return null;
        }
    }
}
