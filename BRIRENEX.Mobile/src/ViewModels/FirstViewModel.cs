/*
 * MvvmCross view model with one bindable string, Hello, that raises PropertyChanged on every set.
 */
using MvvmCross.ViewModels;  
  
namespace BRIRENEX.Mobile.ViewModels  
{  
  
    public class FirstViewModel : MvxViewModel  
    {  
        private string _hello = "Hello MvvmCross";  
        public string Hello  
        {  
            get { return _hello; }  
            set { _hello = value; RaisePropertyChanged(() => Hello); }  
        }  
    }  
}
