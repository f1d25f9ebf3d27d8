/*
 * NUnit tests, one for each job of the updator window, run through a WindowDriver built over lines
 * of the devices file. Each test works the window through its controls or through members reached
 * by name, then checks the grid, the log, the operations, the dialogs and the list label. Each
 * test keeps its driver in m_driver, so the TearDown disposes the window even after a failed
 * assertion and the next test starts with a fresh one. Rescans, ForceIP and updates finish on
 * other threads, so the tests wait with Pump on a condition. The last test starts the window in
 * another application domain through MissingLibraryProbe and reads back the dialogs it showed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FlyCapture2Managed;
using NUnit.Framework;

namespace UpdatorGUI3.Tests
{
    // One test for each job of the program, through the real window on the stand-ins.
    [TestFixture]
    public class JobTests
    {
        private WindowDriver m_driver;

        [TearDown]
        public void CloseWindow()
        {
            // A test can fail before assigning the driver, so the TearDown disposes only one that
            // exists; setting the field back to null keeps a later TearDown from disposing it
            // twice.
            if (m_driver != null)
            {
                m_driver.Dispose();
                m_driver = null;
            }
        }

        [Test]
        public void StartShowsSplashThenListsCameras()
        {
            m_driver = new WindowDriver(WindowDriver.SampleDevices);

            // The splash is looked up by its member name in the window, so renaming that member
            // breaks this test.
            LoadingWindow splash = m_driver.Get<LoadingWindow>("m_loadingWindow");
            Assert.IsFalse(splash.Visible);
            // Controls[0] and Controls[1] depend on LoadingWindow adding the bar first and the
            // label second; the values are the last state the splash was given before it was
            // hidden.
            Assert.AreEqual(99, ((ProgressBar)splash.Controls[0]).Value);
            Assert.AreEqual("Updator is ready...", splash.Controls[1].Text);
            // RegisterCallback in ManagedBusManager hands out handles from 1 upward, so any
            // registration yields a non-zero handle.
            Assert.AreNotEqual(IntPtr.Zero, m_driver.Get<IntPtr>("m_busResetHandle"));
            // Six cameras: the next test expects eight rows after adding two devices to the same
            // sample lines.
            Assert.AreEqual("Camera List (6 cameras detected)", m_driver.ListLabel);
            Assert.IsEmpty(m_driver.Dialogs);
        }

        [Test]
        public void CameraListShowsEveryInterface()
        {
            List<string> devices = new List<string>(WindowDriver.SampleDevices);
            // A reachable USB 2.0 device, so the "USB 2.0" label is covered; its MAC field "-" is
            // never shown.
            devices.Add("USB2 | 13011234 | Wren WR-U2-03S2M | Mono | 1.9.0.0 | Sat Feb 01 2014 | - | yes");
            // A GigE line ending in "no" is unreachable until forced, so it lands among the rows
            // that need ForceIP.
            devices.Add("GigE | 15020999 | PGR GigE Monitor | Mono | 1.0.0.0 | Sun Jan 05 2014 | 00:b0:9d:00:00:01 | no");
            m_driver = new WindowDriver(devices.ToArray());

            // Columns are joined by "|": node, model, interface, colour, serial, firmware version
            // and build time. The Wren is node 4, not 3, because node numbers count every bus line
            // in the file, and the unreachable Heron keeps 3. Reachable cameras come first, then
            // the unreachable GigE ones, then the CameraLink ones numbered 0 and 1 on their own.
            string[] expected = {
                "0|Kestrel KS-U3-23S6C|USB 3.0|Color|17350101|2.13.3.0|Mon Mar 06 2017",
                "1|Compressor|IEEE-1394|Black and White|9120455|1.4.2.0|Thu Nov 12 2015",
                "2|Heron HR-GE-50S5M|GigE|Black and White|16240077|2.9.1.0|Wed Jan 18 2017",
                "4|Wren WR-U2-03S2M|USB 2.0|Black and White|13011234|1.9.0.0|Sat Feb 01 2014",
                "3|Heron HR-GE-20S4C|GigE|N/A|16240112|N/A|ForceIP required before updating is possible",
                "5|Comm. error. Please try updating|GigE|N/A|15020999|N/A|ForceIP required before updating is possible",
                "0|Gazelle GZL-CL-22C5|CameraLink|Black and White|14110021|1.1.0.7|Fri Jun 13 2014",
                "1|Gazelle GZL-CL-41C6|CameraLink|Black and White|14110358|1.1.0.9|Tue Sep 02 2014",
            };
            Assert.AreEqual(expected.Length, m_driver.Grid.RowCount);
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.AreEqual(expected[i], m_driver.Row(i));
            }
            // Row 3 is the reachable Wren (white) and row 4 is the first unreachable GigE camera
            // (light grey), so the colour marks the rows that need ForceIP.
            Assert.AreEqual(System.Drawing.Color.White, m_driver.Grid.Rows[3].DefaultCellStyle.BackColor);
            Assert.AreEqual(System.Drawing.Color.LightGray, m_driver.Grid.Rows[4].DefaultCellStyle.BackColor);
            Assert.AreEqual("Camera List (8 cameras detected)", m_driver.ListLabel);
        }

        [Test]
        public void RefreshShowsAnEditOfTheBus()
        {
            m_driver = new WindowDriver(WindowDriver.SampleDevices);
            // The file now holds only the first sample line; the bus manager reads it afresh at
            // each query, so the change appears only once the refresh runs.
            m_driver.WriteDevices(WindowDriver.SampleDevices[0]);

            m_driver.Get<Button>("m_refreshCameraListBtn").PerformClick();
            // The rescan's callbacks run on a background thread, so the test keeps pumping
            // messages until the grid is enabled again.
            m_driver.Pump(delegate { return m_driver.Grid.Enabled; }, "the list's controls");

            StringAssert.Contains("*** BUS RESET *** - ", m_driver.Log);
            // The label is matched exactly, including the count of 1.
            Assert.AreEqual("Camera List (1 cameras detected)", m_driver.ListLabel);
            Assert.IsTrue(m_driver.Get<Button>("m_refreshCameraListBtn").Enabled);
        }

        [Test]
        public void ForceIPBringsTheGigECameraBack()
        {
            m_driver = new WindowDriver(WindowDriver.SampleDevices);
            // Selecting the unreachable GigE camera is what enables ForceIP.
            m_driver.Select("16240112");
            Button forceIP = m_driver.Get<Button>("m_forceIP");
            Assert.IsTrue(forceIP.Enabled);

            // Forcing the serial makes the device reachable on the next read, so after the rescan
            // the row shows full info and keeps node 3.
            forceIP.PerformClick();
            m_driver.Pump(delegate { return m_driver.Grid.Enabled; }, "the list's controls");

            int row = m_driver.RowOf("16240112");
            Assert.AreEqual("3|Heron HR-GE-20S4C|GigE|Color|16240112|2.9.1.0|Wed Jan 18 2017", m_driver.Row(row));
            // Now reachable, the row turns from light grey to white.
            Assert.AreEqual(System.Drawing.Color.White, m_driver.Grid.Rows[row].DefaultCellStyle.BackColor);
        }

        [Test]
        public void OpenFillsTheFirmwareField()
        {
            m_driver = new WindowDriver(WindowDriver.SampleDevices);
            string firmware = m_driver.FirmwareFile(16);
            // The dialog's FileName is set in advance, so the Open button yields this path.
            m_driver.Get<OpenFileDialog>("m_openFirmwareFileDialog").FileName = firmware;
            TextBox field = m_driver.Get<TextBox>("m_firmwareUpdateFileValue");
            Button update = m_driver.Get<Button>("m_updateFirmwareButton");

            m_driver.Get<Button>("m_openFileButton").PerformClick();
            // The Update button follows the text field: it is enabled while the field holds a path
            // and disabled once the field is emptied.
            Assert.AreEqual(firmware, field.Text);
            Assert.IsTrue(update.Enabled);
            field.Text = "";
            Assert.IsFalse(update.Enabled);
        }

        [Test]
        public void UpdateWritesEachSelectedCamera()
        {
            m_driver = new WindowDriver(WindowDriver.SampleDevices);
            int rowsAdded = 0;
            // A rebuild of the list raises RowsAdded; this counter shows the list was filled again
            // after the update.
            m_driver.Grid.RowsAdded += delegate { rowsAdded++; };
            ProgressBar local = m_driver.Get<ProgressBar>("m_localProgressBar");
            ProgressBar global = m_driver.Get<ProgressBar>("m_globalProgressBar");
            int localSeen = 0;
            int globalSeen = 0;
            // The bars are sampled each time the operation label changes, and the highest values
            // are kept, because they may be reset before the test looks.
            m_driver.Get<Label>("m_currentOperationValue").TextChanged += delegate
            {
                localSeen = Math.Max(localSeen, local.Value);
                globalSeen = Math.Max(globalSeen, global.Value);
            };
            // The test thread is taken as the window's thread, so a selection change seen on any
            // other thread counts as a cross-thread UI call.
            Thread windowThread = Thread.CurrentThread;
            bool selectedOffWindowThread = false;
            m_driver.Grid.SelectionChanged += delegate { selectedOffWindowThread |= Thread.CurrentThread != windowThread; };

            // One run updates two cameras on different interfaces, USB 3.0 and GigE.
            m_driver.Update(m_driver.FirmwareFile(20000), "17350101", "16240077");
            // Waits for the last step of the update: the list is rebuilt and both cameras are
            // selected again.
            m_driver.Pump(delegate { return rowsAdded > 0 && m_driver.SelectedSerials().Count == 2; }, "the cameras selected again");

            StringAssert.Contains("Updating Kestrel KS-U3-23S6C (17350101)", m_driver.Log);
            StringAssert.Contains("Updating Heron HR-GE-50S5M (16240077)", m_driver.Log);
            StringAssert.Contains("Target camera: Heron HR-GE-50S5M, serial number 16240077.", m_driver.Log);
            // One "Update complete." is expected per camera, so two in all.
            Assert.AreEqual(2, m_driver.Operations.FindAll(delegate(string text) { return text == "Update complete."; }).Count);
            Assert.Contains("Action: program.", m_driver.Operations);
            // The local bar reaches 100 within one camera, while the global bar spans both cameras
            // and only has to pass the half-way mark.
            Assert.AreEqual(100, localSeen);
            Assert.Greater(globalSeen, 50);
            Assert.AreEqual(new string[] { "16240077", "17350101" }, m_driver.SelectedSerials().ToArray());
            Assert.IsFalse(selectedOffWindowThread);
            // The firmware notice must be the only dialog shown during a successful update.
            Assert.AreEqual(1, m_driver.Dialogs.Count);
            StringAssert.StartsWith("Update Firmware Notice: WARNING.", m_driver.Dialogs[0]);
        }

        [Test]
        public void UpdateOptionsReachTheLibrary()
        {
            m_driver = new WindowDriver(WindowDriver.SampleDevices);
            CheckBox ladybug = m_driver.Get<CheckBox>("m_ladybug2HeadCheckBox");
            m_driver.Select("17350101");
            // The Ladybug2 head option stays off for the USB 3.0 Kestrel and turns on for the
            // IEEE-1394 Compressor.
            Assert.IsFalse(ladybug.Enabled);
            m_driver.Select("9120455");
            Assert.IsTrue(ladybug.Enabled);
            ladybug.Checked = true;
            m_driver.Get<CheckBox>("m_clearMemoryChannelsCheckBox").Checked = true;

            m_driver.Update(m_driver.FirmwareFile(100), "9120455");
            m_driver.Pump(delegate { return m_driver.Operations.Contains("Update complete."); }, "the update");

            // Both options reach the library, and its logged messages confirm that each was
            // received.
            StringAssert.Contains("Clearing memory channels.", m_driver.Log);
            StringAssert.Contains("Updating the Ladybug2 head.", m_driver.Log);
        }

        [Test]
        public void DownloadLinkLaunchesItsAddress()
        {
            m_driver = new WindowDriver(WindowDriver.SampleDevices);
            LinkLabel link = m_driver.Get<LinkLabel>("m_downloadLink");
            // LaunchBrowser, as defined in this program, writes the address to the console, so the
            // output is captured; the finally restores the console even if the click throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Invoking the protected OnLinkClicked through reflection raises LinkClicked as a
                // real click would, without a mouse.
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
            }
            finally
            {
                Console.SetOut(console);
            }
            // The launched address is the link's Tag followed by a newline.
            Assert.AreEqual(link.Tag + Environment.NewLine, output.ToString());
            foreach (Control control in new Control[] { link, m_driver.Get<Button>("m_quitButton") })
            {
                // Each control's bounds are converted into the window's client coordinates; the
                // control must have some height and lie wholly inside the client area, so it is
                // neither collapsed nor clipped.
                Rectangle bounds = m_driver.Window.RectangleToClient(control.RectangleToScreen(control.ClientRectangle));
                Assert.Greater(bounds.Height, 0, control.Name);
                Assert.IsTrue(m_driver.Window.ClientRectangle.Contains(bounds), control.Name + " at " + bounds);
            }
        }

        [Test]
        public void CloseIsRefusedWhileUpdatingThenQuitUnregisters()
        {
            m_driver = new WindowDriver(WindowDriver.SampleDevices);
            ManagedBusManager busManager = m_driver.Get<ManagedBusManager>("m_busMgr");
            // Call runs a private window method by name; true puts the controls into the updating
            // state without starting any update.
            m_driver.Call("PutControlsInUpdatingState", true);

            // While updating, the close is refused: the window is not disposed and exactly one
            // error dialog appears.
            m_driver.Window.Close();
            Assert.IsFalse(m_driver.Window.IsDisposed);
            Assert.AreEqual(new string[] { WindowDriver.ErrorCaption + "Can not close window while updator is writing firmware." },
                m_driver.Dialogs.ToArray());

            m_driver.Call("PutControlsInUpdatingState", false);
            m_driver.Get<Button>("m_quitButton").PerformClick();
            Assert.IsTrue(m_driver.Window.IsDisposed);
            // Reads the private callback table of ManagedBusManager: Quit must unregister the
            // bus-reset callback, leaving the table empty.
            ICollection callbacks = (ICollection)typeof(ManagedBusManager)
                .GetField("m_callbacks", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(busManager);
            Assert.AreEqual(0, callbacks.Count);
        }

        [Test]
        public void MissingUpdatorLibraryClosesTheWindow()
        {
            string program = Path.GetDirectoryName(typeof(UpdatorWindow).Assembly.Location);
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // Copies only the .dll and .exe files of the test's folder into a fresh temporary
            // folder.
            foreach (string file in Directory.GetFiles(program))
            {
                if (file.EndsWith(".dll") || file.EndsWith(".exe"))
                {
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
                }
            }
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = folder;
            // The new domain's ApplicationBase is that folder, so the program and this test
            // assembly load from the copy.
            AppDomain domain = AppDomain.CreateDomain("WithoutUpdatorLibrary", null, setup);
            try
            {
                // MissingLibraryProbe derives from MarshalByRefObject, so unwrapping gives a proxy
                // and Start runs inside the other domain; only its string array comes back.
                MissingLibraryProbe probe = (MissingLibraryProbe)domain.CreateInstanceFromAndUnwrap(
                    Path.Combine(folder, Path.GetFileName(typeof(JobTests).Assembly.Location)), typeof(MissingLibraryProbe).FullName);
                string[] dialogs = probe.Start();
                Assert.AreEqual(1, dialogs.Length);
                StringAssert.StartsWith(WindowDriver.ErrorCaption + "Initialize Event Manager failed. Updator library file not found.", dialogs[0]);
            }
            finally
            {
                // The domain is unloaded first so the copied assemblies are released before the
                // folder is deleted.
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }
    }

    // Starts the window in an application domain whose folder holds the program without the
    // updator library file, and gives back the dialogs it showed before it closed.
    public class MissingLibraryProbe : MarshalByRefObject
    {
        public string[] Start()
        {
            // The using block disposes the driver inside the probe's domain even if the wait
            // throws.
            using (WindowDriver driver = new WindowDriver(WindowDriver.SampleDevices))
            {
                // Waits until the window closes itself after its error dialog.
                driver.Pump(delegate { return driver.Window.IsDisposed; }, "the window to close");
                return driver.Dialogs.ToArray();
            }
        }
    }
}
