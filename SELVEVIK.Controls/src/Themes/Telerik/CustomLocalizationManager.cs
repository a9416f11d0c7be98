/*
 * Replaces four Telerik UI strings so that the scheduler's appointment wording reads as schedule
 * items. Any other key falls through to Telerik's own lookup.
 */
using Telerik.Windows.Controls;

namespace SELVEVIK.Controls.Themes.Telerik
{
    public class CustomLocalizationManager : LocalizationManager
    {
        public override string GetStringOverride(string key)
        {
            // Keys are matched exactly and case-sensitively.
            switch (key)
            {
                case "Appointment":
                    return "Schedule item";
                case "DeleteItem":
                    return "Delete schedule item";
                case "DeleteItemQuestion":
                    return "Are you sure you want to delete this schedule item?";
                case "AppointmentTime":
                    return "Start schedule";
            }
            return base.GetStringOverride(key);
        }
    }
}
