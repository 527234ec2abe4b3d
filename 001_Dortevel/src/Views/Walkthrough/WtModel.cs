/*
 * Carries the walkthrough step ID that WtDataTemplateSelector maps to a template.
 */
namespace Dortevel.Views.Walkthrough
{
    public class WtModel
    {
        public int ID { get; set; }
    }
}
