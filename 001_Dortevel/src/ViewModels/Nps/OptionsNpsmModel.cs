/*
 * Holds a titled option with a Selected flag, plus an enum of opinion values starting at None.
 */
namespace Dortevel.ViewModels.Nps
{
    public class OptionsNpsmModel : Model.BaseItem
    {
        public string Titulo { get; set; }
       
       
        bool _selected;
        public bool Selected 
        {
            get => _selected;
            set 
            {
                // Unlike Titulo, a plain auto-property, Selected is stored through the base item's
                // SetProperty.
                SetProperty(ref _selected, value);
            }
        }
        
    }

    public enum OpinionOptionEnum
    {

        None, Experiencia, Atencion, Bebidas, Alimentos, Enviar, Terminar
    }
}
