/*
 * Top of the model: a solution owns projects and checks every network adapter's communication bus
 * against those of all other adapters in every project.
 */
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class Solution : SolmetorModelBase
    {
        public ProjectCollection Projects { get; }

        public Solution()
        {
            Projects = new ProjectCollection(this);
        }

        /// <summary>
        /// Each pass compares every bus with every other bus in the solution, so the work grows
        /// with the square of the adapter count.
        /// </summary>
        internal void ValidateCommBusDuplication()
        {
            foreach (var project in Projects)
            {
                foreach (var na in project.NAList)
                {
                    // Both flags are cleared before re-testing so a conflict that is gone leaves
                    // no stale flag; other bits stay, for example DuplicateCommBus plus some other
                    // code becomes just the other code.
                    na.ValidationError &= ~NAValidationCodes.DuplicateCommBus;
                    na.ValidationError &= ~NAValidationCodes.InvalidSerialSettings;

                    if (na.CommBus != null)
                    {
                        if (CheckCommBusDuplication(na.CommBus))
                        {
                            na.ValidationError |= NAValidationCodes.DuplicateCommBus;
                        }

                        // A true result here means some other adapter rejected this bus's serial
                        // settings.
                        if (ValidateSerialSetting(na.CommBus))
                        {
                            na.ValidationError |= NAValidationCodes.InvalidSerialSettings;
                        }
                    }
                }
            }
        }

        private bool CheckCommBusDuplication(IModbusCommBus commBus)
        {
            foreach (var project in Projects)
            {
                foreach (var na in project.NAList)
                {
                    // The bus is compared by reference to skip the adapter itself; adapters
                    // without a bus yield null, which is not true, and are passed over.
                    if (na.CommBus != commBus && na.CommBus?.IsOverlapped(commBus) == true)
                        return true;
                }
            }

            return false;
        }

        private bool ValidateSerialSetting(IModbusCommBus commBus)
        {
            foreach (var project in Projects)
            {
                foreach (var na in project.NAList)
                {
                    // Adapters without a bus yield null, which is not false, so only an explicit
                    // false from ValidateSerialSetting counts as invalid.
                    if (na.CommBus != commBus && na.CommBus?.ValidateSerialSetting(commBus) == false)
                        return true;
                }
            }

            return false;
        }
    }
}
