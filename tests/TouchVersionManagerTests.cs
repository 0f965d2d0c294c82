using System;
using System.Linq;
using Xunit;

namespace TouchScreenFirmwareUpdateTool.Tests
{
    public class TouchVersionManagerTests : StandInFiles
    {
        private static byte[] Bytes(string hex)
        {
            return hex.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray();
        }

        private TouchVersionManager ReadPanel(string panelFirmVer, string panelBootVer, string updateFirmVer, string updateBootVer)
        {
            Write(PANEL_FILE, panelFirmVer + "\n" + panelBootVer + "\n");
            return new TouchVersionManager(Bytes(updateFirmVer), Bytes(updateBootVer));
        }

        [Fact]
        public void ReadsThePanelsVersionsAndShowsThem()
        {
            var manager = ReadPanel("05 02 01 00", "10 03 00 00", "05 02 01 00", "10 03 00 00");

            Assert.True(manager.IsTouchVerGet);
            Assert.Equal("05", manager.CurrentFirmVerStr);
            Assert.Equal("0310", manager.CurrentBootVerStr);
            Assert.Equal("05", manager.UpdateFirmVerStr);
            Assert.Equal("0310", manager.UpdateBootVerStr);
            Assert.Equal(VerCheckResult.Same, manager.CompFirmBootVersion());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("05 02 01 00\n")]
        public void APanelThatDoesNotAnswerIsOfferedTheUpdate(string panelFile)
        {
            Write(PANEL_FILE, panelFile);

            var manager = new TouchVersionManager(Bytes("05 02 01 00"), Bytes("10 03 00 00"));

            Assert.False(manager.IsTouchVerGet);
            Assert.Equal(VerCheckResult.Newer, manager.CompFirmBootVersion());
        }

        [Theory]
        // The panel's firmware major above the update's.
        [InlineData("05 02 02 00", "10 03 00 00", "05 02 01 00", "10 03 00 00", nameof(VerCheckResult.Older))]
        // The update's firmware major above the panel's.
        [InlineData("05 02 00 00", "10 03 00 00", "05 02 01 00", "10 03 00 00", nameof(VerCheckResult.Newer))]
        // The panel's firmware minor above the update's.
        [InlineData("05 03 01 00", "10 03 00 00", "05 02 01 00", "10 03 00 00", nameof(VerCheckResult.Older))]
        // The update's boot code minor above the panel's wins over an older firmware.
        [InlineData("05 02 02 00", "10 02 00 00", "05 02 01 00", "10 03 00 00", nameof(VerCheckResult.Newer))]
        // The panel's sub above the update's, the rest equal.
        [InlineData("06 02 01 00", "10 03 00 00", "05 02 01 00", "10 03 00 00", nameof(VerCheckResult.Older))]
        // The update's sub above the panel's, the rest equal.
        [InlineData("04 02 01 00", "10 03 00 00", "05 02 01 00", "10 03 00 00", nameof(VerCheckResult.Newer))]
        // A difference only in the unused byte.
        [InlineData("05 02 01 01", "10 03 00 00", "05 02 01 00", "10 03 00 00", nameof(VerCheckResult.Same))]
        // An update version of other than four bytes.
        [InlineData("05 02 01 00", "10 03 00 00", "05 02 01", "10 03 00 00", nameof(VerCheckResult.Newer))]
        public void ComparesThePanelsVersionsWithTheUpdates(string panelFirmVer, string panelBootVer, string updateFirmVer, string updateBootVer, string expected)
        {
            var manager = ReadPanel(panelFirmVer, panelBootVer, updateFirmVer, updateBootVer);

            Assert.Equal(expected, manager.CompFirmBootVersion().ToString());
        }
    }
}
