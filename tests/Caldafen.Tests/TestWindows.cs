using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using DaldeRex;
using Timer = System.Windows.Forms.Timer;

namespace Caldafen.Tests
{
    /// <summary>
    /// What the tests that drive the program's windows share: reflection on the windows' members, the message pump,
    /// and <see cref="Dialogs"/>, which answers the modal dialogs the program's handlers open.
    /// </summary>
    internal static class TestWindows
    {
        /// <summary>
        /// Static is included so that static members are found as well.
        /// </summary>
        public const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>The value of a field of the object's class or of one of its base classes.</summary>
        public static T Get<T>(object o, string name)
        {
            // GetField doesn't return private fields of base classes, so each level is searched
            // with DeclaredOnly. The most derived declaration of a name wins.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return (T)field.GetValue(o);
                }
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        public static object Prop(object o, string name) => o.GetType().GetProperty(name, Any).GetValue(o);

        /// <summary>Calls a method of the object's class or of one of its base classes.</summary>
        public static object Call(object o, string name, params object[] args)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                // The name must not be overloaded within one class, or GetMethod throws
                // AmbiguousMatchException.
                MethodInfo method = t.GetMethod(name, Any | BindingFlags.DeclaredOnly);
                if (method != null)
                {
                    return method.Invoke(o, args);
                }
            }
            throw new MissingMethodException(o.GetType().Name, name);
        }

        /// <summary>Calls an event handler of the object with the object as the sender.</summary>
        public static void Handle(object o, string handler, EventArgs e = null) => Call(o, handler, o, e ?? EventArgs.Empty);

        public static void Press(object o, string button) => Get<Button>(o, button).PerformClick();

        /// <summary>A left button mouse event at (x, y).</summary>
        public static MouseEventArgs At(int x, int y) => new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);

        /// <summary>Drops the file on the drag-and-drop handler.</summary>
        public static void Drop(Control target, string handler, string path) =>
            Handle(target, handler, new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { path }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None));

        /// <summary>Deletes the config files the program keeps beside itself, so that a window starts as at its first start.</summary>
        public static void DeleteConfigs(params string[] names)
        {
            foreach (string name in names)
            {
                // A missing file is no error for File.Delete.
                File.Delete(General.CombineExecutingPathAndFileName(name));
            }
        }

        public static T Show<T>(T form) where T : Form
        {
            form.Show();
            // Lets the messages queued by Show run before the test goes on.
            System.Windows.Forms.Application.DoEvents();
            return form;
        }

        /// <summary>Pumps the messages until done or the time is up; tells whether done.</summary>
        public static bool PumpUntil(Func<bool> done, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(5);
            }
            // done is checked once more, so a condition met during the last wait still counts.
            return done();
        }

        /// <summary>The button with the text (without its '&amp;') among the control's children and theirs.</summary>
        public static Button FindButton(Control parent, string text) =>
            parent.Controls.Cast<Control>().Select(c => c is Button b && b.Text.Replace("&", "") == text ? b : FindButton(c, text)).FirstOrDefault(b => b != null);

        /// <summary>
        /// Runs the action while a <see cref="Dialogs"/> answers the dialogs it opens: a file dialog with file, a message box with
        /// messageResult, any other dialog with onDialog. Throws what an answer threw.
        /// </summary>
        public static Dialogs Answer(Action action, string file = null, Action<Form> onDialog = null, DialogResult messageResult = DialogResult.OK)
        {
            var dialogs = new Dialogs { OnDialog = onDialog, MessageResult = messageResult };
            // Dispose runs even if the action throws. An error an answer threw then replaces the
            // action's own error.
            using (dialogs)
            {
                if (file != null)
                {
                    dialogs.Files.Enqueue(file);
                }
                action();
            }
            // The object is returned after disposal, so Messages and Answered can still be read.
            return dialogs;
        }

        /// <summary>
        /// Answers the modal dialogs that open while it lives, from a timer of the test's thread: a message box has its text kept in
        /// <see cref="Messages"/> and is closed with <see cref="MessageResult"/>; a file dialog gets the next path of <see cref="Files"/>;
        /// any other dialog goes to <see cref="OnDialog"/> (and is offered again while it stays open). An answer that throws, or a
        /// dialog with no answer, closes the dialog; Dispose throws the first such error.
        /// </summary>
        /// <remarks>
        /// Answers run through BeginInvoke, after the tick: Mono's timer doesn't tick while its Tick runs, so a dialog opened from
        /// within the Tick (e.g. by an OK button) would never be answered. File dialogs start in an empty folder: Mono's start
        /// folder is the last one kept in ~/.mono/mwf_config, shared by every run, or a missing Desktop whose check refuses the
        /// path; and in a folder with images its thumbnail thread can deadlock with the dialog's OK.
        /// </remarks>
        public sealed class Dialogs : IDisposable
        {
            /// <summary>
            /// Static, so the folder is created once for the whole test run.
            /// </summary>
            private static readonly string startFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "caldafen-test-dialogs")).FullName;
            public readonly List<string> Messages = new List<string>();
            public readonly Queue<string> Files = new Queue<string>();
            public DialogResult MessageResult = DialogResult.OK;
            public Action<Form> OnDialog;
            public int Answered;
            private readonly List<Exception> errors = new List<Exception>();
            private readonly HashSet<Form> pending = new HashSet<Form>();
            private readonly Timer timer = new Timer { Interval = 50 };

            public Dialogs()
            {
                // MWFConfig exists only under Mono. Elsewhere the ?. makes this line do nothing.
                typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig")?.GetMethod("SetValue", Any)
                    .Invoke(null, new object[] { "FileDialog", "LastFolder", startFolder });
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // DialogResult None skips forms already answered but not yet closed.
                        // pending stops a second reply from being posted while one is waiting.
                        if (f.Modal && f.Visible && f.DialogResult == DialogResult.None && pending.Add(f))
                        {
                            f.BeginInvoke((Action)(() => Reply(f)));
                        }
                    }
                };
                timer.Start();
            }

            private void Reply(Form f)
            {
                try
                {
                    // Read by field name; on a form without an "owner" field this is null, and the
                    // form is not treated as a file dialog.
                    var owner = f.GetType().GetField("owner", Any)?.GetValue(f) as FileDialog;
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        Messages.Add(Get<string>(f, "msgbox_text"));
                        f.DialogResult = MessageResult;
                    }
                    else if (owner != null && Files.Count > 0)
                    {
                        Get<ComboBox>(owner, "fileNameComboBox").Text = Files.Dequeue();
                        Get<Button>(owner, "openSaveButton").PerformClick();
                    }
                    else if (OnDialog != null)
                    {
                        OnDialog(f);
                    }
                    else
                    {
                        throw new InvalidOperationException("No answer for the dialog " + f.GetType().Name + " \"" + f.Text + "\"");
                    }
                    // Only answers that didn't throw are counted.
                    Answered++;
                }
                catch (Exception e)
                {
                    // Reflective calls wrap the real error, so the inner exception is kept.
                    errors.Add(e is TargetInvocationException ? e.InnerException : e);
                    // Closing ends the modal call, so a failed answer can't hang the test.
                    f.Close();
                }
                finally
                {
                    // Removed even after a reply, so a dialog still open is offered again at the
                    // next tick.
                    pending.Remove(f);
                }
            }

            public void Dispose()
            {
                timer.Dispose();
                if (errors.Count > 0)
                {
                    // ExceptionDispatchInfo keeps the original stack trace. Only the first error
                    // is thrown.
                    ExceptionDispatchInfo.Capture(errors[0]).Throw();
                }
            }
        }
    }
}
