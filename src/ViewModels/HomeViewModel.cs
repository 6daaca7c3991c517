using System.Windows;
using System.Windows.Controls;
using Client.Business;
using Client.Properties;

namespace Client.ViewModels
{
    /// <summary>
    /// Der Datacontext für das Main Window
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Only logs the start; the base constructor sets title and size.
        /// </summary>
        public HomeViewModel(Window view) : base(view)
        {
            Logger.Information("Application started ...");
        }
    }
}
