/*
 * MusicData is an RSDObject record with a numeric theme id and three strings, readable outside the
 * class but set only inside it. ToString lists them under a bold header, one labelled line each,
 * and shows a null string as nothing after its label.
 */
using System.Text;
using UnityEngine.Purchasing;

namespace Lib.RapidSheetData.Examples {
    [RSDObject]
    public class MusicData {

        public int ThemeID {
            get;
            private set;
        }

        public string FileName {
            get;
            private set;
        }

        public string MusicName {
            get;
            private set;
        }

        public string Artist {
            get;
            private set;
        }

        public override string ToString() {
            var str = new StringBuilder("<b>--- Music Data ---</b>\n");

            str.AppendFormat("<b>ThemeID:</b> {0}\n", ThemeID);
            str.AppendFormat("<b>FileName:</b> {0}\n", FileName);
            str.AppendFormat("<b>MusicName:</b> {0}\n", MusicName);
            str.AppendFormat("<b>Artist:</b> {0}\n", Artist);

            return str.ToString();
        }

    }
}
