/*
 * A Pin subclass that adds settable fields for identifiers, a link, display text, a distance and a
 * removal flag, with no logic of its own.
 */
using Xamarin.Forms.Maps;

namespace Dortevel.Controls {
    public class CustomPin : Pin {
        public string IdItem { get; set; }
        public string Url { get; set; }
        public string ID { get; set; }
        public int tagid { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public double Distance { get; set; }
        public bool Remove { get; set; }
    }
}
