/*
 * One chapter (location) of the story: its days by number and the day the player is on. The
 * chapter's LocationIndex names its location bundle ("location_{index}").
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Assets.Scripts.Quests
{
    public class Chapter
    {
        public string Id { get; private set; }
        public int LocationIndex { get; private set; }
        public Dictionary<int, Day> Days { get; private set; }
        public int CurrentDayId { get; set; }

        public Chapter()
        {
            Days = new Dictionary<int, Day>();
            CurrentDayId = 1;
        }

        /// <summary>Reads &lt;chapter id location&gt; with its &lt;day id&gt; elements.</summary>
        public void ReadXml(XmlReader subtree)
        {
            subtree.MoveToContent();
            Id = subtree.GetAttribute("id");
            string location = subtree.GetAttribute("location");
            LocationIndex = string.IsNullOrEmpty(location) ? 0 : System.Convert.ToInt32(location);

            while (subtree.ReadToFollowing("day"))
            {
                var day = new Day(System.Convert.ToInt32(subtree.GetAttribute("id")));
                day.ReadXml(subtree.ReadSubtree());
                Days[day.Id] = day;
            }
            subtree.Close();

            if (Days.Count > 0)
            {
                CurrentDayId = Days.Keys.Min();
            }
        }

        /// <summary>The current day; past the last day, the last one.</summary>
        public Day GetCurrentDay()
        {
            Day day;
            if (Days.TryGetValue(CurrentDayId, out day))
            {
                return day;
            }
            return Days.Count == 0 ? null : Days[Days.Keys.Max()];
        }

        /// <summary>Moves to the next day and begins it; false when this was the last day.</summary>
        public bool NextDay()
        {
            var later = Days.Keys.Where(x => x > CurrentDayId).ToList();
            if (later.Count == 0)
            {
                return false;
            }
            CurrentDayId = later.Min();
            Days[CurrentDayId].Begin();
            return true;
        }
    }
}
