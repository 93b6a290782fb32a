/*
 * Checks that the remaining-time converter turns a task's remaining time into a visibility.
 */
using System;
using System.Globalization;
using BRIRENEX.Mobile.UI.Droid.ValueConverters;
using MvvmCross.UI;
using Xunit;

namespace BRIRENEX.Mobile.Tests
{
    /// <summary>Rules of the value converters that no screen binds today.</summary>
    public class ConverterTests
    {
        [Fact]
        public void TaskRemainingTimeShowsOnlyWhileTimeIsLeft()
        {
            var converter = new TaskRemainingTimeValueConverter();
            // Builds a task with the given remaining hours and converts it: 5 hours gives Visible
            // and -5 hours gives Collapsed.
            object Visibility(double hours) => converter.Convert(new Core.Models.Task { TaskRemainingTime = TimeSpan.FromHours(hours) }, typeof(object), null, CultureInfo.CurrentUICulture);
            Assert.Equal(MvxVisibility.Visible, Visibility(5));
            Assert.Equal(MvxVisibility.Collapsed, Visibility(-5));
        }
    }
}
