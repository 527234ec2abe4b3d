/*
 * Chooses the Question template for items whose Type is QAType.Question and the Answer template
 * for every other Type.
 */
using System;
using Dortevel.ViewModels;
using Xamarin.Forms;

namespace Dortevel.Views
{
    public class QADataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Set by the consumer before use; an unset template is returned as null.
        /// </summary>
        public DataTemplate Question { get; set; }

        public DataTemplate Answer { get; set; }

        public QADataTemplateSelector()
        {
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if((item as QAModel).Type != QAType.Question)
            {
                return this.Answer;
            }

            return this.Question;
        }
    }
}
