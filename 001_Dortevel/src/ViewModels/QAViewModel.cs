/*
 * Builds an accordion-style FAQ list of twelve questions from localized resources, where selecting
 * a question inserts a separate answer entry directly below it. Each selection first removes the
 * existing answer entry and clears every IsSelected flag, so at most one answer is shown at a
 * time. Selecting the question that is already open only closes it. QAModel is used for both kinds
 * of entry, told apart by Type, and its Arrow glyph follows IsSelected.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dortevel.Model;
using Dortevel.Resx;
using Dortevel.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dortevel.ViewModels
{
    public class QAViewModel : Base.BaseViewModel
    {
        private Command _onQuestionSelectCommand;
        private Command _onBackButtonPressed;
        /// <summary>
        /// Holds the question entries plus at most one answer entry, which
        /// ExecuteQuestionSelectCommand inserts.
        /// </summary>
        public ObservableCollection<QAModel> List { get; } = new ObservableCollection<QAModel>();
        public QAViewModel()
        {
            Init();
        }

        /// <summary>
        /// Command&lt;QAModel&gt; passes the tapped item in as a typed parameter.
        /// </summary>
        public Command OnQuestionSelectCommand => _onQuestionSelectCommand ?? (_onQuestionSelectCommand = new Command<QAModel>(ExecuteQuestionSelectCommand));

        public Command OnBackButtonPressed => _onBackButtonPressed ?? (_onBackButtonPressed = new Command(ExecuteBackButtonPressed));

        private void ExecuteBackButtonPressed(object obj)
        {
            // The pop is not awaited, so the command returns before the animation ends.
            Shell.Current.Navigation.PopAsync(true);
        }

        private void List_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(List));
        }

        /// <summary>
        /// Example: with question A open and its answer at index 1, tapping B at index 2 removes
        /// A's answer, B moves to index 1, and B's answer is inserted at index 2.
        /// </summary>
        private void ExecuteQuestionSelectCommand(QAModel selected)
        {
            
            if (selected != null) {
                try
                {
                    // Tapping the open question closes it: its answer entry is removed and its
                    // flag is cleared.
                    if (selected.IsSelected)
                    {
                        if (List.Any(i => i.Type == QAType.Answer))
                        {
                            List.Remove(List.First(i => i.Type == QAType.Answer));
                        }

                        selected.IsSelected = false;
                    }
                    else
                    {
                        if (List.Any(i => i.Type == QAType.Answer))
                        {
                            List.Remove(List.First(i => i.Type == QAType.Answer));
                        }
                        // ForEach is the Xamarin.Forms.Internals extension; clearing every flag
                        // also refreshes each entry's Arrow.
                        List?.ForEach(i => i.IsSelected = false);
                        selected.IsSelected = true;

                        // The index is read after the old answer is removed, because that removal
                        // can shift the selected question up by one.
                        var index = List.IndexOf(selected);

                        // The answer entry is itself flagged as selected, and its Question stays
                        // unset.
                        List.Insert(index + 1, new QAModel() { Answer = selected.Answer, IsSelected = true, Type = QAType.Answer });
                    }
                }
                catch(Exception ex)
                {

                }
            }
        }

        private void Init()
        {
            // Subscribed before the adds, so each initial Add also raises a List change.
            List.CollectionChanged += List_CollectionChanged;

            List.Add(new QAModel() { Question = AppResources.Question1, Answer = AppResources.Answer1 });
            List.Add(new QAModel() { Question = AppResources.Question2, Answer = AppResources.Answer2 });
            List.Add(new QAModel() { Question = AppResources.Question3, Answer = AppResources.Answer3 });
            List.Add(new QAModel() { Question = AppResources.Question4, Answer = AppResources.Answer4 });
            List.Add(new QAModel() { Question = AppResources.Question5, Answer = AppResources.Answer5 });
            List.Add(new QAModel() { Question = AppResources.Question6, Answer = AppResources.Answer6 });
            List.Add(new QAModel() { Question = AppResources.Question7, Answer = AppResources.Answer7 });
            List.Add(new QAModel() { Question = AppResources.Question8, Answer = AppResources.Answer8 });
            List.Add(new QAModel() { Question = AppResources.Question9, Answer = AppResources.Answer9 });
            List.Add(new QAModel() { Question = AppResources.Question10, Answer = AppResources.Answer10 });
            List.Add(new QAModel() { Question = AppResources.Question11, Answer = AppResources.Answer11 });
            List.Add(new QAModel() { Question = AppResources.Question12, Answer = AppResources.Answer12 });

        }
    }
    /// <summary>
    /// One type serves both kinds of list entry; Type separates question rows from answer rows.
    /// </summary>
    public class QAModel : BaseItem
    {
        private bool _isSelected;

        public string Question { get; set; }
        public string Answer { get; set; }

        public QAType Type { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    OnPropertyChanged(nameof(Arrow));
                }
            }
        }
        /// <summary>
        /// Picks one of two glyph codes depending on IsSelected; the IsSelected setter raises Arrow
        /// so the icon updates on toggle.
        /// </summary>
        public string Arrow => IsSelected ? "\uF126" : "\uF123";
    }
}
