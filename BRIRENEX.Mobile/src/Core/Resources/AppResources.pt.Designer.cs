namespace BRIRENEX.Mobile.Core.Resources {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResources_pt {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources_pt() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BRIRENEX.Mobile.Core.Resources.AppResources.pt", typeof(AppResources_pt).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to * Financial information is updated once per day..
        /// </summary>
        internal static string __Financial_information_is_updated_once_per_day_ {
            get {
                return ResourceManager.GetString("* Financial information is updated once per day.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to App version.
        /// </summary>
        internal static string App_version {
            get {
                return ResourceManager.GetString("App version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure want to delete this event?.
        /// </summary>
        internal static string Are_you_sure_want_to_delete_this_event_ {
            get {
                return ResourceManager.GetString("Are you sure want to delete this event?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to abort the task?.
        /// </summary>
        internal static string Are_you_sure_you_want_to_abort_the_task_ {
            get {
                return ResourceManager.GetString("Are you sure you want to abort the task?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authentication Failed.
        /// </summary>
        internal static string Authentication_Failed {
            get {
                return ResourceManager.GetString("Authentication Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authentication Failed.
        /// </summary>
        internal static string Authentication_Failed1 {
            get {
                return ResourceManager.GetString("Authentication Failed1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check your network connection.
        /// </summary>
        internal static string Check_your_network_connection {
            get {
                return ResourceManager.GetString("Check your network connection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Compliment.
        /// </summary>
        internal static string Compliment {
            get {
                return ResourceManager.GetString("Compliment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Created.
        /// </summary>
        internal static string Created {
            get {
                return ResourceManager.GetString("Created", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Created by.
        /// </summary>
        internal static string Created_by {
            get {
                return ResourceManager.GetString("Created by", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Describe it below.
        /// </summary>
        internal static string Describe_it_below_ {
            get {
                return ResourceManager.GetString("Describe it below.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Describe your problem here.
        /// </summary>
        internal static string Describe_your_problem_here {
            get {
                return ResourceManager.GetString("Describe your problem here", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you have a suggestion for a feature or improvement that would make your BRIRENEX Tasks experience better?.
        /// </summary>
        internal static string Do_you_have_a_suggestion_for_a_feature_or_improvement_that_would_make_your_BRIRENEX_Tasks_experience_better_ {
            get {
                return ResourceManager.GetString("Do you have a suggestion for a feature or improvement that would make your BRIRENEX Tasks experienc" +
                        "e better?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you have general feedback about the BRIRENEX Tasks app or your experience using it?.
        /// </summary>
        internal static string Do_you_have_general_feedback_about_the_BRIRENEX_Tasks_app_or_your_experience_using_it_ {
            get {
                return ResourceManager.GetString("Do you have general feedback about the BRIRENEX Tasks app or your experience using it?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to reject this task?.
        /// </summary>
        internal static string Do_you_want_to_reject_this_task_ {
            get {
                return ResourceManager.GetString("Do you want to reject this task?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End Date cannot be before Start Date.
        /// </summary>
        internal static string End_Date_cannot_be_before_Start_Date {
            get {
                return ResourceManager.GetString("End Date cannot be before Start Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End Date cannot be more than 1 year away.
        /// </summary>
        internal static string End_Date_cannot_be_more_than_1_year_away {
            get {
                return ResourceManager.GetString("End Date cannot be more than 1 year away", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End Date has already passed.
        /// </summary>
        internal static string End_Date_has_already_passed {
            get {
                return ResourceManager.GetString("End Date has already passed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Feedback could not be sent..
        /// </summary>
        internal static string Feedback_could_not_be_sent_ {
            get {
                return ResourceManager.GetString("Feedback could not be sent.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Financial Details.
        /// </summary>
        internal static string Financial_Details {
            get {
                return ResourceManager.GetString("Financial Details", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Financials can take some time to update in the system..
        /// </summary>
        internal static string Financials_can_take_some_time_to_update_in_the_system_ {
            get {
                return ResourceManager.GetString("Financials can take some time to update in the system.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General.
        /// </summary>
        internal static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Have you encountered a problem in the BRIRENEX Tasks app that you want us to know about?.
        /// </summary>
        internal static string Have_you_encountered_a_problem_in_the_BRIRENEX_Tasks_app_that_you_want_us_to_know_about_ {
            get {
                return ResourceManager.GetString("Have you encountered a problem in the BRIRENEX Tasks app that you want us to know about?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Include screenshot to help illustrate the suggestion?.
        /// </summary>
        internal static string Include_screenshot_to_help_illustrate_the_suggestion_ {
            get {
                return ResourceManager.GetString("Include screenshot to help illustrate the suggestion?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Include screenshot to help illustrate your comment?.
        /// </summary>
        internal static string Include_screenshot_to_help_illustrate_your_comment_ {
            get {
                return ResourceManager.GetString("Include screenshot to help illustrate your comment?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Include screenshot to illustrate the problem?.
        /// </summary>
        internal static string Include_screenshot_to_illustrate_the_problem_ {
            get {
                return ResourceManager.GetString("Include screenshot to illustrate the problem?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Include system data to help us diagnose the issue?.
        /// </summary>
        internal static string Include_system_data_to_help_us_diagnose_the_issue_ {
            get {
                return ResourceManager.GetString("Include system data to help us diagnose the issue?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Token!.
        /// </summary>
        internal static string Invalid_Token_ {
            get {
                return ResourceManager.GetString("Invalid Token!", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Username or Password!.
        /// </summary>
        internal static string Invalid_Username_or_Password_ {
            get {
                return ResourceManager.GetString("Invalid Username or Password!", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Username or Password!.
        /// </summary>
        internal static string Invalid_Username_or_Password_1 {
            get {
                return ResourceManager.GetString("Invalid Username or Password!1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Let us know below.
        /// </summary>
        internal static string Let_us_know_below_ {
            get {
                return ResourceManager.GetString("Let us know below.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Month to Date.
        /// </summary>
        internal static string Month_to_Date {
            get {
                return ResourceManager.GetString("Month to Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Network Error.
        /// </summary>
        internal static string Network_Error {
            get {
                return ResourceManager.GetString("Network Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Network unavailable when making Authentication.
        /// </summary>
        internal static string Network_unavailable_when_making_Authentication {
            get {
                return ResourceManager.GetString("Network unavailable when making Authentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No contact information is available for this job.
        /// </summary>
        internal static string No_contact_information_is_available_for_this_job {
            get {
                return ResourceManager.GetString("No contact information is available for this job", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No image selected.
        /// </summary>
        internal static string No_image_selected {
            get {
                return ResourceManager.GetString("No image selected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No instructions are available for this job.
        /// </summary>
        internal static string No_instructions_are_available_for_this_job {
            get {
                return ResourceManager.GetString("No instructions are available for this job", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No matching records.
        /// </summary>
        internal static string No_matching_records {
            get {
                return ResourceManager.GetString("No matching records", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OS version.
        /// </summary>
        internal static string OS_version {
            get {
                return ResourceManager.GetString("OS version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paid Last Month.
        /// </summary>
        internal static string Paid_Last_Month {
            get {
                return ResourceManager.GetString("Paid Last Month", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paid Last Year.
        /// </summary>
        internal static string Paid_Last_Year {
            get {
                return ResourceManager.GetString("Paid Last Year", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Platform.
        /// </summary>
        internal static string Platform {
            get {
                return ResourceManager.GetString("Platform", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter description.
        /// </summary>
        internal static string Please_enter_description {
            get {
                return ResourceManager.GetString("Please enter description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please login again to continue..
        /// </summary>
        internal static string Please_login_again_to_continue_ {
            get {
                return ResourceManager.GetString("Please login again to continue.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem.
        /// </summary>
        internal static string Problem {
            get {
                return ResourceManager.GetString("Problem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Push Notification Failed.
        /// </summary>
        internal static string Push_Notification_Failed {
            get {
                return ResourceManager.GetString("Push Notification Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rate this app.
        /// </summary>
        internal static string Rate_this_app {
            get {
                return ResourceManager.GetString("Rate this app", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reauthenticate.
        /// </summary>
        internal static string Reauthenticate {
            get {
                return ResourceManager.GetString("Reauthenticate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Service Error.
        /// </summary>
        internal static string Service_Error {
            get {
                return ResourceManager.GetString("Service Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Service Information.
        /// </summary>
        internal static string Service_Information {
            get {
                return ResourceManager.GetString("Service Information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Session Expired.
        /// </summary>
        internal static string Session_Expired {
            get {
                return ResourceManager.GetString("Session Expired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start Date cannot be more than 1 year away.
        /// </summary>
        internal static string Start_Date_cannot_be_more_than_1_year_away {
            get {
                return ResourceManager.GetString("Start Date cannot be more than 1 year away", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start Date has already passed.
        /// </summary>
        internal static string Start_Date_has_already_passed {
            get {
                return ResourceManager.GetString("Start Date has already passed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Suggestion.
        /// </summary>
        internal static string Suggestion {
            get {
                return ResourceManager.GetString("Suggestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System Error.
        /// </summary>
        internal static string System_Error {
            get {
                return ResourceManager.GetString("System Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task Details cannot be shown because you have rejected this task..
        /// </summary>
        internal static string Task_Details_cannot_be_shown_because_you_have_rejected_this_task_ {
            get {
                return ResourceManager.GetString("Task Details cannot be shown because you have rejected this task.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tell us below.
        /// </summary>
        internal static string Tell_us_below_ {
            get {
                return ResourceManager.GetString("Tell us below.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tell us what you think here.
        /// </summary>
        internal static string Tell_us_what_you_think_here {
            get {
                return ResourceManager.GetString("Tell us what you think here", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tell us your suggestion here.
        /// </summary>
        internal static string Tell_us_your_suggestion_here {
            get {
                return ResourceManager.GetString("Tell us your suggestion here", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Thank you for your feedback..
        /// </summary>
        internal static string Thank_you_for_your_feedback_ {
            get {
                return ResourceManager.GetString("Thank you for your feedback.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The connection to service failed.
        /// </summary>
        internal static string The_connection_to_service_failed {
            get {
                return ResourceManager.GetString("The connection to service failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The service cannot register the push notification..
        /// </summary>
        internal static string The_service_cannot_register_the_push_notification_ {
            get {
                return ResourceManager.GetString("The service cannot register the push notification.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The total amount of all invoices paid to the user in the current month.
        /// </summary>
        internal static string The_total_amount_of_all_invoices_paid_to_the_user_in_the_current_month {
            get {
                return ResourceManager.GetString("The total amount of all invoices paid to the user in the current month", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The total amount of all invoices paid to the user in the current year.
        /// </summary>
        internal static string The_total_amount_of_all_invoices_paid_to_the_user_in_the_current_year {
            get {
                return ResourceManager.GetString("The total amount of all invoices paid to the user in the current year", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The total amount of all invoices paid to the user in the previous month.
        /// </summary>
        internal static string The_total_amount_of_all_invoices_paid_to_the_user_in_the_previous_month {
            get {
                return ResourceManager.GetString("The total amount of all invoices paid to the user in the previous month", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The total amount of all invoices paid to the user in the previous year.
        /// </summary>
        internal static string The_total_amount_of_all_invoices_paid_to_the_user_in_the_previous_year {
            get {
                return ResourceManager.GetString("The total amount of all invoices paid to the user in the previous year", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The total amount of all invoices that have been approved but not yet paid to the translator.
        /// </summary>
        internal static string The_total_amount_of_all_invoices_that_have_been_approved_but_not_yet_paid_to_the_translator {
            get {
                return ResourceManager.GetString("The total amount of all invoices that have been approved but not yet paid to the translator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This task has already been accepted by another user.
        /// </summary>
        internal static string This_task_has_already_been_accepted_by_another_user {
            get {
                return ResourceManager.GetString("This task has already been accepted by another user", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This task is not available for rejection.
        /// </summary>
        internal static string This_task_is_not_available_for_rejection {
            get {
                return ResourceManager.GetString("This task is not available for rejection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This task is not CTE-enabled, so it cannot be opened on a mobile device.
        /// </summary>
        internal static string This_task_is_not_CTE_enabled__so_it_cannot_be_opened_on_a_mobile_device {
            get {
                return ResourceManager.GetString("This task is not CTE-enabled, so it cannot be opened on a mobile device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title is required.
        /// </summary>
        internal static string Title_is_required {
            get {
                return ResourceManager.GetString("Title is required", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BRIRENEX Mobile App feedback:.
        /// </summary>
        internal static string BRIRENEX_Mobile_App_feedback_ {
            get {
                return ResourceManager.GetString("BRIRENEX Mobile App feedback:", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BRIRENEX Tasks in-app feedback Type.
        /// </summary>
        internal static string BRIRENEX_Tasks_in_app_feedback_Type {
            get {
                return ResourceManager.GetString("BRIRENEX Tasks in-app feedback Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to access setting.Please check your network connection.
        /// </summary>
        internal static string Unable_to_access_setting_Please_check_your_network_connection {
            get {
                return ResourceManager.GetString("Unable to access setting.Please check your network connection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unpaid.
        /// </summary>
        internal static string Unpaid {
            get {
                return ResourceManager.GetString("Unpaid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Validation.
        /// </summary>
        internal static string Validation {
            get {
                return ResourceManager.GetString("Validation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Want to tell us something you like about the app?.
        /// </summary>
        internal static string Want_to_tell_us_something_you_like_about_the_app_ {
            get {
                return ResourceManager.GetString("Want to tell us something you like about the app?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to when try to accept the task..
        /// </summary>
        internal static string when_try_to_accept_the_task_ {
            get {
                return ResourceManager.GetString("when try to accept the task.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to when try to display task..
        /// </summary>
        internal static string when_try_to_display_task_ {
            get {
                return ResourceManager.GetString("when try to display task.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to when try to reject the task..
        /// </summary>
        internal static string when_try_to_reject_the_task_ {
            get {
                return ResourceManager.GetString("when try to reject the task.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to when try to retrieve the tasks list..
        /// </summary>
        internal static string when_try_to_retrieve_the_tasks_list_ {
            get {
                return ResourceManager.GetString("when try to retrieve the tasks list.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to when try to save accepted task..
        /// </summary>
        internal static string when_try_to_save_accepted_task_ {
            get {
                return ResourceManager.GetString("when try to save accepted task.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to when try to save credential..
        /// </summary>
        internal static string when_try_to_save_credential_ {
            get {
                return ResourceManager.GetString("when try to save credential.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to when try to save rejected task..
        /// </summary>
        internal static string when_try_to_save_rejected_task_ {
            get {
                return ResourceManager.GetString("when try to save rejected task.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to when validating the Token.
        /// </summary>
        internal static string when_validating_the_Token {
            get {
                return ResourceManager.GetString("when validating the Token", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Write it below.
        /// </summary>
        internal static string Write_it_below_ {
            get {
                return ResourceManager.GetString("Write it below.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Write your feedback here!.
        /// </summary>
        internal static string Write_your_feedback_here_ {
            get {
                return ResourceManager.GetString("Write your feedback here!", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Year to Date.
        /// </summary>
        internal static string Year_to_Date {
            get {
                return ResourceManager.GetString("Year to Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You do not have the correct permissions to complete this action..
        /// </summary>
        internal static string You_do_not_have_the_correct_permissions_to_complete_this_action_ {
            get {
                return ResourceManager.GetString("You do not have the correct permissions to complete this action.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have not attached a screenshot. Are you sure you want to submit?.
        /// </summary>
        internal static string You_have_not_attached_a_screenshot__Are_you_sure_you_want_to_submit_ {
            get {
                return ResourceManager.GetString("You have not attached a screenshot. Are you sure you want to submit?", resourceCulture);
            }
        }
    }
}
