using System;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PelriDor.Tests
{
    [Collection("settings.xml")]
    public class ShellTests
    {
        [Fact]
        public void Start_MakesHardwareId_ConnectsToHub_AndAnswers()
        {
            using (var shell = new Shell(null))
            {
                Assert.True(Guid.TryParse(shell.HardwareId, out _));
                Assert.Equal("ShellIsConnected!!", shell.Ask("IsShellConnected??", "ShellIsConnected"));
            }
        }

        [Fact]
        public void GetShellVariables_AnswersFromSettings()
        {
            using (var shell = new Shell("<CashDrawer><CashDrawerPresent>YES</CashDrawerPresent></CashDrawer>" +
                "<Pin><Present>TRUE</Present><TimeOut>20</TimeOut></Pin>" +
                "<Magneetkaart><ShowButton>True</ShowButton></Magneetkaart><Magneetkaart2><ShowButton>False</ShowButton></Magneetkaart2>"))
            {
                var variables = JObject.Parse(shell.Ask("GetShellVariables", "ShellVariables:").Substring("ShellVariables:".Length));
                Assert.True((bool)variables["cashDrawerConnected"]);
                Assert.True((bool)variables["pinConnected"]);
                Assert.Equal(20000m, (decimal)variables["pinTimeOut"]);
                Assert.Equal(2, (int)variables["layoutCount"]);
                Assert.Equal(new[] { true, false }, variables["showMagneetkaarten"].ToObject<bool[]>());
            }
        }
    }
}
