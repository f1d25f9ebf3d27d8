/*
 * NUnit tests of single rules the updator window keeps. They cover how firmware arguments are
 * built, when the Ladybug2 and ForceIP controls are enabled, and what happens on a vanished
 * camera, a missing file, a failed update, an empty bus and encryption. SetUp builds a fresh
 * window on the sample devices before every test and TearDown disposes it, so no state carries
 * from one test to the next. Private members of the window are reached by name through the driver
 * and reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace UpdatorGUI3.Tests
{
    // The rules and error paths that the jobs rest on, through the real window on the stand-ins.
    [TestFixture]
    public class RuleTests
    {
        private WindowDriver m_driver;

        [SetUp]
        public void StartWindow()
        {
            m_driver = new WindowDriver(WindowDriver.SampleDevices);
        }

        [TearDown]
        public void CloseWindow()
        {
            m_driver.Dispose();
        }

        // The arguments after the program's name, or null when GenerateArguments aborts.
        private string GenerateArguments(string serial, string node)
        {
            // FirmwareUpdateDataSet is a private nested type, so it is created through reflection
            // and filled field by field.
            Type dataSetType = typeof(UpdatorWindow).GetNestedType("FirmwareUpdateDataSet", BindingFlags.NonPublic);
            object dataSet = Activator.CreateInstance(dataSetType);
            dataSetType.GetField("FirmwarePath").SetValue(dataSet, "firmware.ez2");
            dataSetType.GetField("SerialNumberString").SetValue(dataSet, serial);
            dataSetType.GetField("PartNumberString").SetValue(dataSet, "Compressor");
            dataSetType.GetField("NodeNumberString").SetValue(dataSet, node);
            // The first two slots come back filled after the call, as reflection does for ref and
            // out parameters, giving argc in [0] and argv in [1].
            object[] arguments = new object[] { null, null, dataSet };
            if (!(bool)m_driver.Call("GenerateArguments", arguments))
            {
                return null;
            }
            string[] argv = (string[])arguments[1];
            // argv[0] is the program's own path, as in a C main.
            Assert.AreEqual(Environment.GetCommandLineArgs()[0], argv[0]);
            // Joins the argc - 1 entries after the program path; for example, argc 5 gives the
            // four parts "firmware.ez2 -SNR9120455 -PTNCompressor -GUI".
            return String.Join(" ", argv, 1, (int)arguments[0] - 1);
        }

        [Test]
        public void ArgumentsAddressTheCameraBySerialOrNode()
        {
            // A usable serial addresses the camera by -SNR together with the part number, while
            // serial "0" falls back to the node as -N1.
            Assert.AreEqual("firmware.ez2 -SNR9120455 -PTNCompressor -GUI", GenerateArguments("9120455", "1"));
            Assert.AreEqual("firmware.ez2 -N1 -GUI", GenerateArguments("0", "1"));
            StringAssert.Contains("Attempting to program by node Number(1).", m_driver.Log);
            // A serial of "0" with node "-1" leaves nothing to address the camera by, so the call
            // aborts and logs the reason.
            Assert.IsNull(GenerateArguments("0", "-1"));
            StringAssert.Contains("Invalid node number." + Environment.NewLine + "Abort update.", m_driver.Log);

            m_driver.Get<CheckBox>("m_clearMemoryChannelsCheckBox").Checked = true;
            // The clear-memory flag is appended last, and the non-numeric serial "x" also falls
            // back to the node.
            Assert.AreEqual("firmware.ez2 -N1 -GUI -clearMemChannel", GenerateArguments("x", "1"));

            m_driver.Grid.ClearSelection();
            // With no row selected, even a valid serial aborts, and an error dialog is shown.
            Assert.IsNull(GenerateArguments("9120455", "1"));
            Assert.AreEqual(WindowDriver.ErrorCaption + "Error updating firmware." + Environment.NewLine + "Please select a camera.", m_driver.Dialogs[0]);
        }

        [Test]
        public void Ladybug2HeadNeedsEverySelectedRowToPass()
        {
            CheckBox ladybug = m_driver.Get<CheckBox>("m_ladybug2HeadCheckBox");
            // One failing row in the selection, here the USB 3.0 Kestrel, disables the option for
            // the whole selection.
            m_driver.Select("9120455", "17350101");
            Assert.IsFalse(ladybug.Enabled);
            m_driver.Select("9120455");
            Assert.IsTrue(ladybug.Enabled);
        }

        [Test]
        public void ForceIPIsEnabledForOneGigERowOnly()
        {
            Button forceIP = m_driver.Get<Button>("m_forceIP");
            // ForceIP needs exactly one selected row, and it must be GigE; a USB 3.0 row, a
            // CameraLink row or two GigE rows leave it disabled.
            m_driver.Select("16240077");
            Assert.IsTrue(forceIP.Enabled);
            m_driver.Select("17350101");
            Assert.IsFalse(forceIP.Enabled);
            m_driver.Select("14110021");
            Assert.IsFalse(forceIP.Enabled);
            m_driver.Select("16240077", "16240112");
            Assert.IsFalse(forceIP.Enabled);
        }

        [Test]
        public void ForceIPToAVanishedCameraReenablesTheList()
        {
            m_driver.Select("16240112");
            // The selected camera is removed from the file after selection, so
            // ForceAllIPAddressesAutomatically finds no GigE camera with that serial and throws
            // FC2Exception.
            m_driver.WriteDevices(WindowDriver.SampleDevices[0]);

            m_driver.Get<Button>("m_forceIP").PerformClick();
            // There is no state to wait on after the failure, so the test pumps for a fixed span
            // instead.
            m_driver.Pump(300);

            Assert.IsTrue(m_driver.Grid.Enabled);
            // Nothing is logged, and the list still shows its six cameras, so the grid was
            // re-enabled without a rescan.
            Assert.AreEqual("", m_driver.Log);
            Assert.AreEqual("Camera List (6 cameras detected)", m_driver.ListLabel);
        }

        [Test]
        public void UpdateWithAMissingFileStartsNothing()
        {
            m_driver.Update("/nonexistent/firmware.ez2", "17350101");
            m_driver.Pump(300);

            // The error is the second dialog shown. Nothing reaches the library, so the log and
            // operations stay empty.
            Assert.AreEqual(WindowDriver.ErrorCaption + "Kestrel KS-U3-23S6C (17350101) " + Environment.NewLine +
                " Error updating firmware." + Environment.NewLine + "Please select a firmware file", m_driver.Dialogs[1]);
            Assert.AreEqual("", m_driver.Log);
            Assert.IsEmpty(m_driver.Operations);
        }

        [Test]
        public void FailedUpdateWarns()
        {
            // FirmwareFile(0) gives a file the library reports as empty, which makes the update
            // fail.
            m_driver.Update(m_driver.FirmwareFile(0), "17350101");
            m_driver.Pump(delegate { return m_driver.Dialogs.Count == 2; }, "the warning");

            Assert.AreEqual("Error encounted during update: One or more devices failed. Check log for details", m_driver.Dialogs[1]);
            Assert.Contains("Update failed.", m_driver.Operations);
            StringAssert.Contains("is empty.", m_driver.Log);
        }

        [Test]
        public void EmptyBusShowsNoCameras()
        {
            // An empty devices file followed by a refresh gives the "No cameras detected" wording
            // and no rows.
            m_driver.WriteDevices();
            m_driver.Get<Button>("m_refreshCameraListBtn").PerformClick();
            m_driver.Pump(delegate { return m_driver.Grid.Enabled; }, "the list's controls");

            Assert.AreEqual("Camera List (No cameras detected)", m_driver.ListLabel);
            Assert.AreEqual(0, m_driver.Grid.RowCount);
        }

        [Test]
        public void EncryptFileReachesTheLibrary()
        {
            string firmware = m_driver.FirmwareFile(10);
            m_driver.Get<TextBox>("m_firmwareUpdateFileValue").Text = firmware;
            // Calls the click handler directly with a null sender; the encrypted output is
            // expected beside the input with ".enc" appended, and its path is logged.
            m_driver.Call("OnEncryptFileButtonClick", null, EventArgs.Empty);
            Assert.IsTrue(File.Exists(firmware + ".enc"));
            StringAssert.Contains(firmware + ".enc", m_driver.Log);

            // A path that does not exist is refused with an error dialog.
            m_driver.Get<TextBox>("m_firmwareUpdateFileValue").Text = "/nonexistent/firmware.ez2";
            m_driver.Call("OnEncryptFileButtonClick", null, EventArgs.Empty);
            StringAssert.StartsWith(WindowDriver.ErrorCaption + "The firmware file does not exist.", m_driver.Dialogs[0]);
        }
    }
}
