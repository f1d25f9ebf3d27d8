/*
 * Runs an UpdatorWindow under test against a devices file the driver writes, and lets tests read
 * and drive the window's private fields and methods through reflection. A UI-thread timer answers
 * any modal dialog and records it in Dialogs, while a label hook records each operation text in
 * Operations. Tests act through Update or Select and then wait with Pump, because dialogs and
 * label changes only happen while messages are processed. Dispose closes the window and deletes
 * every temporary file the driver created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace UpdatorGUI3.Tests
{
    // Drives a real UpdatorWindow for the tests: a devices file of the test's own for the
    // stand-ins, the window shown as Program starts it, its private members reached by reflection,
    // and each dialog it opens answered from a Windows Forms timer, so that no run can hang.
    public class WindowDriver : IDisposable
    {
        /// <summary>
        /// Each line has eight " | "-separated fields, and the serial is the second. RowOf and
        /// SelectedSerials look for it in the grid's fifth cell.
        /// </summary>
        public static readonly string[] SampleDevices = {
            "USB3 | 17350101 | Kestrel KS-U3-23S6C | Color | 2.13.3.0 | Mon Mar 06 2017 | - | yes",
            "1394 | 9120455 | Compressor | Mono | 1.4.2.0 | Thu Nov 12 2015 | - | yes",
            "GigE | 16240077 | Heron HR-GE-50S5M | Mono | 2.9.1.0 | Wed Jan 18 2017 | 00:b0:9d:f7:ca:4d | yes",
            "GigE | 16240112 | Heron HR-GE-20S4C | Color | 2.9.1.0 | Wed Jan 18 2017 | 00:b0:9d:f7:ca:70 | no",
            "CameraLink | 14110021 | GZL-CL-22C5 | Mono | 1.1.0.7 | Fri Jun 13 2014 | - | yes",
            "CameraLink | 14110358 | GZL-CL-41C6 | Mono | 1.1.0.9 | Tue Sep 02 2014 | - | yes",
        };

        public const string ErrorCaption = "VALVOBEX Integrated Imaging Solutions Updator 3 Error: ";

        /// <summary>
        /// GetTempFileName creates an empty file as the field is initialised, and Dispose deletes
        /// it.
        /// </summary>
        public readonly string DevicesPath = Path.GetTempFileName();
        /// <summary>
        /// Holds one entry per modal form the timer handles, in the order it handled them.
        /// </summary>
        public readonly List<string> Dialogs = new List<string>();
        /// <summary>
        /// Holds every text the current-operation label takes, in order, including repeats.
        /// </summary>
        public readonly List<string> Operations = new List<string>();
        /// <summary>
        /// Dispose deletes these paths; File.Delete does not throw for a path that does not exist.
        /// </summary>
        private readonly List<string> m_files = new List<string>();
        /// <summary>
        /// This is the button text the timer clicks. It keeps its value until a test or Update
        /// changes it.
        /// </summary>
        public string Answer = "OK";
        public UpdatorWindow Window;
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread whenever messages are pumped, so it also
        /// fires inside a modal dialog's own message loop, where it can answer that dialog.
        /// </summary>
        private System.Windows.Forms.Timer m_dialogTimer = new System.Windows.Forms.Timer();

        public WindowDriver(params string[] devices)
        {
            // The file and the variable are set before the window is built, so anything the window
            // reads during construction or Show already sees them.
            WriteDevices(devices);
            Environment.SetEnvironmentVariable("CAMERA_DEVICES", DevicesPath);
            m_dialogTimer.Interval = 100;
            m_dialogTimer.Tick += new EventHandler(AnswerDialogs);
            // The timer is started before Show so that a dialog raised while showing is also
            // answered.
            m_dialogTimer.Start();

            Window = new UpdatorWindow();
            Window.Show();
            // If showing ended with the window disposed, no hook is attached and Operations stays
            // empty.
            if (!Window.IsDisposed)
            {
                Get<Label>("m_currentOperationValue").TextChanged += delegate(object sender, EventArgs e)
                {
                    Operations.Add(((Label)sender).Text);
                };
            }
        }

        public void WriteDevices(params string[] devices)
        {
            // This overwrites the whole file with one line per device; passing no devices leaves
            // it empty.
            File.WriteAllLines(DevicesPath, devices);
        }

        public T Get<T>(string field)
        {
            // An unknown name makes GetField return null, which throws a NullReferenceException,
            // and a wrong T throws an InvalidCastException.
            return (T)typeof(UpdatorWindow).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Window);
        }

        public object Call(string method, params object[] arguments)
        {
            return typeof(UpdatorWindow).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Window, arguments);
        }

        public DataGridView Grid { get { return Get<DataGridView>("m_cameraListDataGrid"); } }
        public string Log { get { return Get<TextBox>("m_logTextBox").Text; } }
        public string ListLabel { get { return Get<Label>("m_cameraListLabel").Text; } }

        public string Row(int index)
        {
            List<string> cells = new List<string>();
            foreach (DataGridViewCell cell in Grid.Rows[index].Cells)
            {
                // For example, cells "a" and "b" give "a|b". A cell with a null value throws here.
                cells.Add(cell.Value.ToString());
            }
            return String.Join("|", cells.ToArray());
        }

        public int RowOf(string serial)
        {
            foreach (DataGridViewRow row in Grid.Rows)
            {
                if (row.Cells[4].Value.ToString() == serial)
                {
                    return row.Index;
                }
            }
            // Select indexes Rows with this result, so an unknown serial ends in an exception
            // there.
            return -1;
        }

        // Selects rows as a click and control-clicks would: the first becomes the current row.
        public void Select(params string[] serials)
        {
            Grid.CurrentCell = Grid.Rows[RowOf(serials[0])].Cells[0];
            for (int i = 1; i < serials.Length; i++)
            {
                Grid.Rows[RowOf(serials[i])].Selected = true;
            }
        }

        public List<string> SelectedSerials()
        {
            List<string> serials = new List<string>();
            foreach (DataGridViewRow row in Grid.SelectedRows)
            {
                serials.Add(row.Cells[4].Value.ToString());
            }
            // SelectedRows does not follow row order, so sorting makes the result independent of
            // the order of selection.
            serials.Sort();
            return serials;
        }

        // A firmware file of the given size, deleted with the driver.
        public string FirmwareFile(int size)
        {
            // The GUID name keeps files from separate calls and runs apart. The content is size
            // zero bytes.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ez2");
            File.WriteAllBytes(path, new byte[size]);
            m_files.Add(path);
            // The ".enc" path beside the file is registered too, so such a file is removed on
            // Dispose as well.
            m_files.Add(path + ".enc");
            return path;
        }

        // Picks the firmware file, selects the cameras, clicks Update and answers Yes.
        public void Update(string firmware, params string[] serials)
        {
            Get<TextBox>("m_firmwareUpdateFileValue").Text = firmware;
            Select(serials);
            // The answer stays "Yes" for every later dialog until a test changes it.
            Answer = "Yes";
            // PerformClick runs the handler synchronously, and any dialog it opens is answered by
            // the timer from inside that dialog's loop.
            Get<Button>("m_updateFirmwareButton").PerformClick();
        }

        // Runs the window's messages until the condition holds; fails past the timeout.
        public void Pump(Func<bool> condition, string waitingFor)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    Assert.Fail("Timed out waiting for " + waitingFor);
                }
                // DoEvents processes queued messages, including timer ticks and label changes; the
                // sleep keeps the wait from spinning.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Processes messages for a fixed time, whatever the window's state.
        /// </summary>
        public void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // Each dialog is recorded as "caption: message" and answered with the button named by
        // Answer, or OK where it has none; a file dialog opens the file it was given.
        private void AnswerDialogs(object sender, EventArgs e)
        {
            // The forms are copied first because clicking a button closes a form, which changes
            // OpenForms during the loop.
            Form[] forms = new Form[Application.OpenForms.Count];
            ((System.Collections.ICollection)Application.OpenForms).CopyTo(forms, 0);
            foreach (Form form in forms)
            {
                // Non-modal forms such as the main window are skipped.
                if (!form.Modal)
                {
                    continue;
                }
                // A form with a private msgbox_text field is treated as a message box, and any
                // other modal form as a file dialog.
                FieldInfo textField = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                string button = Answer;
                if (textField != null)
                {
                    Dialogs.Add(form.Text + ": " + textField.GetValue(form));
                }
                else
                {
                    Dialogs.Add(form.Text);
                    button = "Open";
                }
                foreach (Control control in form.Controls)
                {
                    // If no button matches Answer or "OK", nothing is clicked and the next tick
                    // tries again.
                    if (control is Button && (control.Text == button || control.Text == "OK"))
                    {
                        ((Button)control).PerformClick();
                        break;
                    }
                }
            }
        }

        public void Dispose()
        {
            if (!Window.IsDisposed)
            {
                Call("PutControlsInUpdatingState", false);
                Window.Close();
                Window.Dispose();
            }
            // The timer stops only after Close, so a dialog raised while closing is still
            // answered.
            m_dialogTimer.Stop();
            m_dialogTimer.Dispose();
            m_files.Add(DevicesPath);
            foreach (string file in m_files)
            {
                File.Delete(file);
            }
        }
    }
}
