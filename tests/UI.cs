/*
 * Gives the tests one long-lived STA thread that runs queued test bodies one at a time, so every
 * window is created and used on the same thread, and rethrows a body's failure on the calling
 * thread. After each body the main form is disposed and MainForm.TheForm cleared, so the next Open
 * builds a fresh window. The other helpers run on that thread: they pump messages while waiting
 * for a condition, walk the tree and menus by text, raise popups so menu state is current, and
 * answer modal windows by polling for them from a timer started before the click that opens them.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using RDCMan;

namespace Tests
{
    /// <summary>
    /// Runs each test body on one thread that owns every window, as the program's own thread does,
    /// and drives the main window's menus and modal dialogs as a person would.
    /// </summary>
    public static class UI
    {
        /// <summary>
        /// Work for the single window thread; GetConsumingEnumerable blocks that thread until a
        /// body is added.
        /// </summary>
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        static UI()
        {
            // Marked background so the waiting thread never keeps the test process alive, and STA
            // as Windows Forms requires.
            Thread thread = new Thread(() => { foreach (Action action in queue.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action body)
        {
            // Set on the window thread and read here only after done is signalled, so the wait
            // orders the write before the read.
            Exception error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                queue.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { error = e; }
                    finally
                    {
                        // Runs even when the body fails, so one test's window never leaks into the
                        // next.
                        if (MainForm.TheForm != null) MainForm.TheForm.Dispose();
                        MainForm.TheForm = null;
                        done.Set();
                    }
                });
                done.WaitOne();
            }
            // Capture keeps the original stack trace when the failure is thrown again on the test
            // runner's thread.
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// The main window as Program.Main builds it, shown.
        /// </summary>
        public static MainForm NewForm()
        {
            MainForm form = new MainForm();
            form.Show();
            // The condition is always false, so this just processes messages for about 50 ms,
            // letting the shown window finish its startup messages.
            Pump(() => false, 50);
            return form;
        }

        /// <summary>
        /// Opens the groups given as the file's inner XML, as File > Open does.
        /// </summary>
        public static MainForm Open(string groups)
        {
            // Reuses the form already set in MainForm.TheForm, so several opens in one test share
            // a window.
            MainForm form = MainForm.TheForm ?? NewForm();
            string file = TempFile();
            System.IO.File.WriteAllText(file, "<groups>" + groups + "</groups>");
            form.OpenFile(file);
            return form;
        }

        public static string TempFile()
        {
            // A fresh GUID name per call keeps files from different opens from colliding.
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".rdg");
        }

        public static T Node<T>(string fullPath) where T : TreeNode
        {
            // First throws when no node of type T has that path; FullPath joins the node texts
            // with the tree's separator, backslash by default, as in "Lab\\Beta".
            return Nodes(MainForm.TheForm.ServerTree.Nodes).OfType<T>().First(n => n.FullPath == fullPath);
        }

        public static System.Collections.Generic.IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            // Pre-order walk: each node comes before its children, and the whole subtree before
            // the next sibling.
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in Nodes(node.Nodes)) yield return child;
            }
        }

        public static bool Pump(Func<bool> until, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // Checks the condition about every 10 ms; with the 5000 ms default that is up to
            // roughly 500 rounds before giving up.
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Tested once more after the loop, so a condition met right at the deadline still
            // counts and the caller can assert on the result.
            return until();
        }

        /// <summary>
        /// Opens the menus along the path, as a click does, and clicks the last item. Fails when it
        /// is disabled.
        /// </summary>
        public static MenuItem Menu(params string[] path)
        {
            MenuItem item = Item(path);
            // Fails through UI.Assert with the joined path, for example View/Sort/By name.
            Assert(item.Enabled, string.Join("/", path) + " is disabled");
            item.PerformClick();
            return item;
        }

        public static MenuItem Item(params string[] path)
        {
            Menu menu = MainForm.TheForm.Menu;
            MenuItem item = null;
            foreach (string text in path)
            {
                // Ampersand mnemonics are stripped, so "View" matches "&View"; First throws when
                // no item has the text.
                item = menu.MenuItems.Cast<MenuItem>().First(i => i.Text.Replace("&", "") == text);
                if (item.MenuItems.Count > 0)
                    typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { EventArgs.Empty });
                menu = item;
            }
            return item;
        }

        /// <summary>
        /// Answers the next modal window: a dialog, or a message box whose text goes to the list.
        /// </summary>
        public static void Answer(Action<Form> answer)
        {
            // Windows open now are excluded, so only a window opened after this call is answered.
            Form[] open = Application.OpenForms.Cast<Form>().ToArray();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            // A Forms timer ticks on this thread even inside a modal dialog's message loop, which
            // is how the answer runs while the opening click is still blocked.
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !open.Contains(f));
                if (form == null) return;
                // Stopped and disposed before answering, so a modal window opened by the answer
                // itself is not answered again by this timer.
                timer.Stop();
                timer.Dispose();
                answer(form);
            };
            timer.Start();
        }

        /// <summary>
        /// Answers the next message box with the button and returns a holder for its text.
        /// </summary>
        public static Func<string> AnswerMessage(string button)
        {
            // Stays null until the message box has been answered; the returned function reads it
            // at call time.
            string text = null;
            Answer(form =>
            {
                text = MessageText(form);
                Click(form, button);
            });
            return () => text;
        }

        public static string MessageText(Form form)
        {
            FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            // Uses the private msgbox_text field when the form's type has one, and otherwise the
            // form's title text.
            return field == null ? form.Text : (string)field.GetValue(form);
        }

        public static void Click(Control parent, string text)
        {
            Button button = Find<Button>(parent, b => b.Text.Replace("&", "") == text);
            button.PerformClick();
        }

        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            // Depth first: a child is tested before its own descendants, and the first match wins;
            // null when nothing matches.
            foreach (Control child in parent.Controls)
            {
                T found = child as T;
                if (found != null && match(found)) return found;
                found = Find(child, match);
                if (found != null) return found;
            }
            return null;
        }

        public static void Assert(bool condition, string message)
        {
            // A plain exception is enough, since Run catches any exception and rethrows it to the
            // test runner.
            if (!condition) throw new Exception(message);
        }

        public static TcpListener Listen()
        {
            // Port 0 lets the system pick a free port, which Port then reads back from the bound
            // endpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            return listener;
        }

        public static int Port(TcpListener listener)
        {
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }
    }
}
