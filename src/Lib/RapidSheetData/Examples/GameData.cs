/*
 * Defines three display records marked with RSDObject: GameDOB, LevelDOB and ItemDOB. Their
 * properties have private setters, so other code can read them but not assign them. Each type's
 * ToString writes a bold header followed by one bold-labelled line per property, in declaration
 * order.
 */
using System.Text;
using UnityEngine.Purchasing;

namespace Lib.RapidSheetData.Examples {
    [RSDObject]
    public class GameDOB {

        public string ID {
            get;
            private set;
        }

        public int PlayerInitGold {
            get;
            private set;
        }

        public int NumberOfStartingPlayers {
            get;
            private set;
        }

        /// <summary>
        /// DaytimeLength and NightimeLength are floats formatted with the current culture in
        /// ToString, so the decimal separator can differ between locales.
        /// </summary>
        public float DaytimeLength {
            get;
            private set;
        }

        public float NightimeLength {
            get;
            private set;
        }

        public string StartingLevel {
            get;
            private set;
        }

        /// <summary>
        /// Each AppendFormat line is matched to a property by hand, so a property added without its
        /// own line is missing from the dump.
        /// </summary>
        public override string ToString() {
            var str = new StringBuilder("<b>--- GameDOB ---</b>\n");

            str.AppendFormat("<b>ID:</b> {0}\n", ID);
            str.AppendFormat("<b>PlayerInitGold:</b> {0}\n", PlayerInitGold);
            str.AppendFormat("<b>NumberOfStartingPlayers:</b> {0}\n", NumberOfStartingPlayers);
            str.AppendFormat("<b>DaytimeLength:</b> {0}\n", DaytimeLength);
            str.AppendFormat("<b>NightimeLength:</b> {0}\n", NightimeLength);
            str.AppendFormat("<b>StartingLevel:</b> {0}\n", StartingLevel);

            return str.ToString();
        }

    }

    /// <summary>
    /// LevelDOB is a struct, so it is copied on assignment. Its default value has null strings,
    /// which ToString prints as nothing after each label.
    /// </summary>
    [RSDObject]
    public struct LevelDOB {

        public string Id {
            get;
            private set;
        }

        public string LevelName {
            get;
            private set;
        }
        
        public string Description {
            get;
            private set;
        }

        public override string ToString() {
            var str = new StringBuilder("<b>--- LevelDOB ---</b>\n");

            str.AppendFormat("<b>Id:</b> {0}\n", Id);
            str.AppendFormat("<b>LevelName:</b> {0}\n", LevelName);
            str.AppendFormat("<b>Description:</b> {0}\n", Description);

            return str.ToString();
        }
    }

    [RSDObject]
    public class ItemDOB {

        public string Id {
            get;
            private set;
        }

        public string Name {
            get;
            private set;
        }

        public string Description {
            get;
            private set;
        }

        public override string ToString() {
            var str = new StringBuilder("<b>--- ItemDOB ---</b>\n");

            str.AppendFormat("<b>Id:</b> {0}\n", Id);
            str.AppendFormat("<b>Name:</b> {0}\n", Name);
            str.AppendFormat("<b>Description:</b> {0}\n", Description);

            return str.ToString();
        }

    }
}
