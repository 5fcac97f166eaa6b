/*
 * Holds two record types marked with RSDObject. AchievementData has ten ints, and GameData has a
 * string, six ints, a float and a bool, all as public get/set properties. Each ToString writes a
 * bold header line, then one "<b>Name:</b> value" line per property in declaration order, with
 * every line ending in a newline.
 */
using System.Text;
using UnityEngine.Purchasing;

namespace Lib.RapidSheetData.Examples {

    [RSDObject]
    public class AchievementData {
        public int Default { get; set; }
        public int ScoreN { get; set; }
        public int PlayN { get; set; }
        public int BoostNInAGame { get; set; }
        public int BoostN2InAGame { get; set; }
        public int ScoreN2 { get; set; }
        public int ExactN { get; set; }
        public int NoBoostTillN { get; set; }
        public int ScoreN3 { get; set; }
        public int ClearAll { get; set; }

        /// <summary>
        /// An unset property reads as 0 and prints as 0. A new property shows up in this dump only
        /// if a matching AppendFormat line is added here.
        /// </summary>
        public override string ToString() {
            var str = new StringBuilder("<b>--- Achievement Data ---</b>\n");

            str.AppendFormat("<b>Default:</b> {0}\n", Default);
            str.AppendFormat("<b>ScoreN:</b> {0}\n", ScoreN);
            str.AppendFormat("<b>PlayN:</b> {0}\n", PlayN);
            str.AppendFormat("<b>BoostNInAGame:</b> {0}\n", BoostNInAGame);
            str.AppendFormat("<b>BoostN2InAGame:</b> {0}\n", BoostN2InAGame);
            str.AppendFormat("<b>ScoreN2:</b> {0}\n", ScoreN2);
            str.AppendFormat("<b>ExactN:</b> {0}\n", ExactN);
            str.AppendFormat("<b>NoBoostTillN:</b> {0}\n", NoBoostTillN);
            str.AppendFormat("<b>ScoreN3:</b> {0}\n", ScoreN3);
            str.AppendFormat("<b>ClearAll:</b> {0}\n", ClearAll);
            return str.ToString();
        }
    };

    [RSDObject]
    public class GameData {

        public string column { get; set; }
        public int adTermN { get; set; }
        public int oneWayTimeN { get; set; }
        public int doNotFallBeforeN { get; set; }
        public int disappearInN { get; set; }
        public int fifthBoostN { get; set; }
        public int boostAgainN { get; set; }
        public float levelMovementIncrementN { get; set; }
        public bool purchase { get; set; }

        public override string ToString() {
            var str = new StringBuilder("<b>--- Game Data ---</b>\n");

            // column may be null, and AppendFormat formats a null argument as an empty string, so
            // the line then ends right after the label.
            str.AppendFormat("<b>column:</b> {0}\n", column);
            str.AppendFormat("<b>adTermN:</b> {0}\n", adTermN);
            str.AppendFormat("<b>oneWayTimeN:</b> {0}\n", oneWayTimeN);
            str.AppendFormat("<b>doNotFallBeforeN:</b> {0}\n", doNotFallBeforeN);
            str.AppendFormat("<b>disappearInN:</b> {0}\n", disappearInN);
            str.AppendFormat("<b>fifthBoostN:</b> {0}\n", fifthBoostN);
            str.AppendFormat("<b>boostAgainN:</b> {0}\n", boostAgainN);
            // The float and the bool are formatted with the current culture, so 1.5 may print as
            // 1,5 and purchase prints as True or False.
            str.AppendFormat("<b>levelMovementIncrementN:</b> {0}\n", levelMovementIncrementN);
            str.AppendFormat("<b>purchase:</b> {0}\n", purchase);

            return str.ToString();
        }
    }
}
