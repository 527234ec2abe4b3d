/*
 * Collects spans into one FormattedString. Span returns the builder so that calls chain, and each
 * call to Build hands back the same instance, not a copy.
 */
using Xamarin.Forms;

namespace Dortevel.Helpers
{
    /// <summary>
    /// Builds a FormattedString span by span.
    /// </summary>
    public class FormattedStringBuilder
    {
        private readonly FormattedString _formattedString = new FormattedString();

        public FormattedStringBuilder Span(Span span)
        {
            _formattedString.Spans.Add(span);
            return this;
        }

        public FormattedString Build()
        {
            return _formattedString;
        }
    }
}
