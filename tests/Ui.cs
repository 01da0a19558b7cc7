using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LORLENO.Public.Tests
{
    /// <summary>Helpers for the tests' modal windows.</summary>
    static class Ui
    {
        /// <summary>Runs show (which opens a modal form); a timer hands the first open form that
        /// matches to handle, which must close it. A modal form that never matches is closed after
        /// ten seconds, so the run goes on. Unless required is false, the form must have shown.</summary>
        public static void Modal(Func<Form, bool> match, Action<Form> handle, Action show, bool required = true)
        {
            Exception error = null;
            bool seen = false;
            int ticks = 0;
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(match);
                if (f == null && ++ticks > 100)
                    foreach (Form modal in Application.OpenForms.Cast<Form>().Where(m => m.Modal).ToList())
                        modal.Close();
                if (f == null)
                    return;
                timer.Stop();
                seen = true;
                try
                {
                    handle(f);
                }
                catch (Exception ex)
                {
                    error = ex;
                    f.Close();
                }
            };
            timer.Start();
            show();
            timer.Dispose();
            Assert.True(seen || !required, "the dialog was not shown");
            if (error != null)
                throw error;
        }

        /// <summary>Runs show, closes the message box it opens (an XtraMessageBox, or mono's own
        /// MessageBox, whose text is its first private string field) and returns the box's text (null
        /// when none showed and required is false).</summary>
        public static string Message(Action show, bool required = true)
        {
            string text = null;
            Modal(f => f.Name == "XtraMessageBoxForm" || f.GetType().Name == "MessageBoxForm", f =>
            {
                Control label = f.Controls["message"];
                text = label != null ? label.Text : f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Where(fi => fi.FieldType == typeof(string)).Select(fi => (string)fi.GetValue(f)).First();
                f.Close();
            }, show, required);
            return text;
        }
    }
}
