/*
 * Checks the event details behind gestures: the key combination a copy event describes, when a
 * browser or program detail counts as completely defined, and which resource message Execute
 * throws on failure.
 */
using System;
using GestureEventManager;
using GestureEventManager.Resources;
using Xunit;

namespace FrontEnd.Tests
{
    /// <summary>
    /// The rules the event details rest on. The details load under Mono only with the WPF facade's
    /// UserControl and Visibility.
    /// </summary>
    public class EventDetailTests
    {
        [Fact]
        public void CopyType_GivesCtrlC_DescribedByKeyNamesJoinedWithPlus()
        {
            IEventDetail detail = new Event(new CopyEventType()).EventDetail;

            // Key names are joined with a plus sign, control first.
            Assert.Equal("VK_CONTROL+VK_C", detail.Description);
            Assert.True(detail.IsDefinitionComplete);
        }

        [Fact]
        public void BrowserUrl_OfSpacesOnly_IsIncomplete()
        {
            LaunchBrowserEventDetail detail = new LaunchBrowserEventDetail();
            // A URL of only spaces counts as missing, while a padded one is complete and its
            // Description keeps the spaces.
            detail.Url = "   ";
            Assert.False(detail.IsDefinitionComplete);

            detail.Url = " example.org ";
            Assert.True(detail.IsDefinitionComplete);
            Assert.Equal(" example.org ", detail.Description);
        }

        [Fact]
        public void ProgramWithBlankPath_IsIncomplete_AndExecuteThrowsEmptyPathError()
        {
            LaunchProgramEventDetail detail = new LaunchProgramEventDetail();
            detail.Path = " ";

            Assert.False(detail.IsDefinitionComplete);
            // A blank path gets the empty-path message, not the invalid-path one checked below.
            ApplicationException e = Assert.Throws<ApplicationException>(() => detail.Execute());
            Assert.Equal(LaunchProgramEventUIResources.EmptyProgramPathError, e.Message);
        }

        [Fact]
        public void Calculator_WhenItCannotStart_ThrowsInvalidProgramPathError()
        {
            // The test relies on the calculator failing to start where the tests run, which
            // Execute reports with the invalid-path message.
            ApplicationException e = Assert.Throws<ApplicationException>(() => new LaunchCalculatorEventDetail().Execute());
            Assert.Equal(LaunchProgramEventUIResources.InvalidProgramPathError, e.Message);
        }
    }
}
