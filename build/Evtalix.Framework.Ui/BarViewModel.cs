using System.Collections.Generic;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Screen with bars of commands above its content: GenerateBars fills Bars when the screen is
    /// initialized (or built in the designer).
    /// </summary>
    public class BarViewModel : ViewModelBase
    {
        public BarViewModel()
        {
        }

        public BarViewModel(bool assertDesignMode) : base(assertDesignMode)
        {
        }

        public BindableCollection<BarModel> Bars { get; } = new BindableCollection<BarModel>();

        protected virtual void GenerateBars(ICollection<BarModel> bars)
        {
        }

        protected override void InitOnDesign()
        {
            base.InitOnDesign();
            GenerateBars(Bars);
        }

        protected override void OnInitialize()
        {
            Bars.Clear();
            GenerateBars(Bars);
            base.OnInitialize();
        }
    }
}
