/*
 * Marks an item as Question or Answer; Question is zero, so it is the default.
 */
namespace Dortevel.Views
{
    public enum QAType
    {
        Question,
        Answer
    }
}
