/*
 * Checks that SendCommand turns each known button name into its COMMAND, in call order, while an
 * unknown name and a null callback add nothing and do not throw.
 */
using System.Collections.Generic;
using SmartPanel;
using Xunit;

namespace FrontEnd.Tests
{
    public class SmartPanelTests
    {
        [Fact]
        public void SendCommand_MapsEachButtonName_AndDropsUnknownAndNullCallback()
        {
            var got = new List<COMMAND>();
            CallbackCommandEvent callback = c => got.Add(c);

            CommonFunctions.SendCommand(callback, Constants.NAME_SEARCH);
            CommonFunctions.SendCommand(callback, Constants.NAME_TRANSLATE);
            CommonFunctions.SendCommand(callback, Constants.NAME_COPY);
            CommonFunctions.SendCommand(callback, Constants.NAME_PIN);
            CommonFunctions.SendCommand(callback, Constants.NAME_UNPIN);
            // Neither of the last two calls may reach the list: "Paste" matches no button name,
            // and the second call has no callback to call.
            CommonFunctions.SendCommand(callback, "Paste");
            CommonFunctions.SendCommand(null, Constants.NAME_COPY);

            Assert.Equal(new[] { COMMAND.Search, COMMAND.Translate, COMMAND.Copy, COMMAND.Pin, COMMAND.Unpin }, got.ToArray());
        }
    }
}
