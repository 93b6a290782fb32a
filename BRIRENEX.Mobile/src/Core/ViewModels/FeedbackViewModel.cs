/*
 * Builds the list of feedback categories for the feedback screen. Initialize deserializes the user
 * JSON in FeedbackSettings into CurrentUserCredential. Only when that credential has a token does
 * it create the list, hook its change event, fill it with five categories and log an analytics
 * event. On Android the category names come from app resources in the current app language, while
 * other platforms get fixed English names. Every change to the list raises a property-change
 * notice for FeedbackTypeList.
 */
using Microsoft.AppCenter.Analytics;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Navigation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using BRIRENEX.Mobile.Core.Helpers;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Interfaces;

namespace BRIRENEX.Mobile.Core.ViewModels
{
    public class FeedbackViewModel : BaseViewModel<FeedbackViewModel.FeedbackSettings>
    {
        #region Constructor

        public FeedbackViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }
        #endregion

        /// <summary>
        /// Called when [start].
        /// </summary>
        public override async Task Initialize()
        {
            // _parameter is set only when Prepare has been called with settings; without it the
            // list stays null and nothing is tracked.
            if (_parameter != null)
            {
                FeedbackViewModel.FeedbackSettings feedbackSettings = _parameter;
                var jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                // The next line reads Token, so CurrentUser must hold JSON that deserializes to a
                // non-null credential.
                CurrentUserCredential = jsonConverter.DeserializeObject<UserCredential>(feedbackSettings.CurrentUser);
                if (!string.IsNullOrEmpty(CurrentUserCredential.Token))
                {
                    FeedbackTypeList = new ObservableCollection<FeedbackType>();
                    // The handler is attached before the list is filled, so one fill raises six
                    // notices: one for Clear and one for each of the five Add calls.
                    FeedbackTypeList.CollectionChanged += OnFeedbackTypeCollectionChanged;
                    if (CurrentUserCredential.PlatformType == Interfaces.Platform.Droid.ToString())
                    {

                        // Only the Droid path translates names; every other platform falls to the
                        // fixed English list below, which has the same five types in the same
                        // order.
                        UpdatefeedbackListMenu();
                    }
                    else
                    {
                        FeedbackTypeList.Clear();
                        FeedbackTypeList.Add(new FeedbackType { FeedbackTypeId = FeedbackTypeEnum.General, FeedbackTypeName = "General" });
                        FeedbackTypeList.Add(new FeedbackType { FeedbackTypeId = FeedbackTypeEnum.Problem, FeedbackTypeName = "Problem" });
                        FeedbackTypeList.Add(new FeedbackType { FeedbackTypeId = FeedbackTypeEnum.Suggestion, FeedbackTypeName = "Suggestion" });
                        FeedbackTypeList.Add(new FeedbackType { FeedbackTypeId = FeedbackTypeEnum.Compliment, FeedbackTypeName = "Compliment" });
                        FeedbackTypeList.Add(new FeedbackType { FeedbackTypeId = FeedbackTypeEnum.RateThisApp, FeedbackTypeName = "Rate this app" });
                    }
                    // Tracked only for a credential with a token; the three property values are
                    // taken from the deserialized credential and may be null.
                    Analytics.TrackEvent("Feedback Viewed", new Dictionary<string, string> {
                        { "User Name", CurrentUserCredential.Username },
                        { "Platform", CurrentUserCredential.PlatformType },
                        { "DeviceType",CurrentUserCredential.DeviceType }});
                }
            }
        }
        public void UpdatefeedbackListMenu()
        {
            // The culture is created from the language name that ILanguageDetail reports; an
            // unknown name makes the CultureInfo constructor throw CultureNotFoundException.
            var ci = new CultureInfo(Mvx.IoCProvider.Resolve<ILanguageDetail>().GetAppLanguage());
            // Clearing first lets this method be called again, for example after a language
            // change, without duplicating entries.
            FeedbackTypeList.Clear();

            // Each English name is also the resource key, so a key missing from the resources
            // gives a null display name for that entry.
            FeedbackTypeList.Add(new FeedbackType { FeedbackTypeId = FeedbackTypeEnum.General, FeedbackTypeName = BaseViewModel<object>.TranslationManager.Translate("General", ci) });
            FeedbackTypeList.Add(new FeedbackType { FeedbackTypeId = FeedbackTypeEnum.Problem, FeedbackTypeName = BaseViewModel<object>.TranslationManager.Translate("Problem", ci) });
            FeedbackTypeList.Add(new FeedbackType { FeedbackTypeId = FeedbackTypeEnum.Suggestion, FeedbackTypeName = BaseViewModel<object>.TranslationManager.Translate("Suggestion", ci) });
            FeedbackTypeList.Add(new FeedbackType { FeedbackTypeId = FeedbackTypeEnum.Compliment, FeedbackTypeName = BaseViewModel<object>.TranslationManager.Translate("Compliment", ci) });
            FeedbackTypeList.Add(new FeedbackType { FeedbackTypeId = FeedbackTypeEnum.RateThisApp, FeedbackTypeName = BaseViewModel<object>.TranslationManager.Translate("Rate this app", ci) });
        }

        #region "Declaration"
        /// <summary>
        /// Carries the user credential as a JSON string, which Initialize turns back into a
        /// UserCredential.
        /// </summary>
        public class FeedbackSettings { public string CurrentUser { get; set; } }

        /// <summary>
        /// Gets the feedback type list.
        /// </summary>
        public ObservableCollection<FeedbackType> FeedbackTypeList { get; private set; }

        #endregion

        /// <summary>
        /// Raises a change notification for the feedback type list.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>

        private void OnFeedbackTypeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Notifies the whole property rather than passing on the collection change, so bound
            // views refresh the list as a whole.
            RaisePropertyChanged("FeedbackTypeList");
        }
    }
}
