using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Jalsavex.IDBlue.Lowlevel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives a program's forms as a user does: its own handlers run on the UI thread (the one
    /// with the library's InvokeForm and a message loop), and dialogs are answered as they open.
    /// </summary>
    static class Ui
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        static Control Invoker
        {
            get { ReaderFixture.StartMessageLoop(); return InvokeForm.GetInstance(); }
        }

        public static T Run<T>(Func<T> f)
        {
            return (T)Invoker.Invoke(f);
        }

        public static void Run(Action a)
        {
            Invoker.Invoke(a);
        }

        /// <summary>Starts a handler that may open a modal dialog, without waiting for it.</summary>
        public static void Post(Action a)
        {
            Invoker.BeginInvoke(a);
        }

        public static object Get(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any);
                if (f != null) return f.GetValue(o);
                PropertyInfo p = t.GetProperty(name, Any);
                if (p != null) return p.GetValue(o, null);
            }
            throw new MissingMemberException(o.GetType().Name, name);
        }

        public static object Call(object o, string name, params object[] args)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(Any).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                if (m != null) return m.Invoke(o, args);
            }
            throw new MissingMethodException(o.GetType().Name, name);
        }

        /// <summary>Runs an event handler such as btnWrite_Click on the UI thread.</summary>
        public static void Click(object form, string handler)
        {
            Run(() => Call(form, handler, null, EventArgs.Empty));
        }

        public static T Control<T>(object form, string name)
        {
            return (T)Get(form, name);
        }

        public static bool WaitFor(Func<bool> condition, int ms = 8000)
        {
            for (int waited = 0; waited < ms; waited += 50)
            {
                if (Run(condition)) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>Waits for an open form whose type name is typeName (MessageBox's is MessageBoxForm).</summary>
        public static Form WaitForForm(string typeName, int ms = 8000)
        {
            Form found = null;
            WaitFor(() => (found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible)) != null, ms);
            return found;
        }

        /// <summary>
        /// Closes a modal form with an answer. Under Mono an answer given before the form's modal
        /// loop has started is lost, so it is given again until the form goes.
        /// </summary>
        public static void Answer(Form form, DialogResult answer)
        {
            for (int i = 0; i < 20; i++)
            {
                Run(() => form.DialogResult = answer);
                if (WaitFor(() => !form.Visible, 400)) return;
            }
        }

        /// <summary>Answers the message box that opens next, and gives its text.</summary>
        public static string DismissMessageBox(DialogResult answer = DialogResult.OK)
        {
            return Dismiss("MessageBoxForm", box => (string)Get(box, "msgbox_text"), answer);
        }

        /// <summary>Answers the Manager's own message form (MessageForm, YesNoForm) that opens next, and gives its text.</summary>
        public static string DismissForm(string typeName, DialogResult answer = DialogResult.OK)
        {
            return Dismiss(typeName, form => Control<Label>(form, "lblMessage").Text, answer);
        }

        static string Dismiss(string typeName, Func<Form, string> message, DialogResult answer)
        {
            Form form = WaitForForm(typeName);
            if (form == null) return null;
            string text = Run(() => message(form));
            Answer(form, answer);
            return text;
        }

        /// <summary>Types a file name into the file dialog that opens next and presses its Open button.</summary>
        public static void ChooseFile(string path)
        {
            Form form = WaitForForm("DialogForm");
            Assert.NotNull(form);
            Run(() =>
            {
                object dialog = Get(form, "owner");
                Control<ComboBox>(dialog, "fileNameComboBox").Text = path;
                Call(dialog, "OnClickOpenSaveButton", null, EventArgs.Empty);
            });
        }
    }
}
