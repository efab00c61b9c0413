// Stand-in for Jalvivex.GenericLibrary, the maker's shared library, which can't be had here.
// Only the members the installer calls: the settings base class and the global helper with its
// log viewer window.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Jalvivex.GenericLibrary
{
    public class SettingsHelper
    {
        public static string AppDisplayName { get; set; }
        public static string AppEntityID { get; set; }
        public static bool IsAutoUpdateCheckingEnabled { get; set; }
        /// <summary>
        /// The running program's assembly version.
        /// </summary>
        public static Version AppVersion => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
    }

    public static class AppGlobalHelper
    {
        public static bool IsDebugMode { get; set; }

        private static readonly LogWriter s_log = new LogWriter(Console.Out);

        /// <summary>
        /// Everything written to Console from the first use of this class on goes to the log too.
        /// </summary>
        static AppGlobalHelper()
        {
            Console.SetOut(s_log);
        }

        private static Window _logViewer;
        /// <summary>
        /// A closed window can't be shown again, so a new one is made after the user closed it.
        /// </summary>
        public static Window W_LOGVIEWER
        {
            get
            {
                if (_logViewer == null)
                {
                    _logViewer = createLogViewer();
                    _logViewer.Closed += (s, e) => _logViewer = null;
                }
                return _logViewer;
            }
        }

        private static Window createLogViewer()
        {
            var textLog = new TextBox
            {
                IsReadOnly = true,
                FontFamily = new FontFamily("Consolas"),
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            };
            var window = new Window { Title = "記錄檢視器", Width = 700, Height = 400, Content = textLog };
            Action<string> appendText = (text) => textLog.Dispatcher.BeginInvoke(() =>
            {
                textLog.AppendText(text);
                textLog.ScrollToEnd();
            });
            lock (s_log)
            {
                textLog.Text = s_log.Text;
                s_log.Written += appendText;
            }
            window.Closed += (s, e) => s_log.Written -= appendText;
            return window;
        }

        /// <summary>
        /// Keeps what is written and passes it on to the console it replaced.
        /// </summary>
        private class LogWriter : TextWriter
        {
            private readonly TextWriter _console;
            private readonly StringBuilder _text = new StringBuilder();

            public LogWriter(TextWriter console)
            {
                _console = console;
            }

            public event Action<string> Written;
            public string Text => _text.ToString();
            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char value) => Write(value.ToString());

            public override void Write(string value)
            {
                lock (this)
                {
                    _text.Append(value);
                    Written?.Invoke(value);
                }
                _console.Write(value);
            }
        }
    }
}
