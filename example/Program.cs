// Stands in for the gadget host (a gadget's script under a sidebar program), which does not exist
// here: it creates one ClipboardManagerAX, prints its events and calls it by name, one line of
// standard input a call.
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Com.PeltaTia;
using Com.PeltaTia.UI;

namespace GadgetHost {
  static class Program {
    [STAThread]
    static void Main() {
      ClipboardManagerAX manager = new ClipboardManagerAX();
      manager.OnClipboardChanged += text => Console.WriteLine("OnClipboardChanged: " + text);
      manager.OnFavoritesChanged += text => Console.WriteLine("OnFavoritesChanged: " + text);
      manager.OnTimestampPatternsChanged += text => Console.WriteLine("OnTimestampPatternsChanged: " + text);
      manager.OnHistoryFilterCleared += () => Console.WriteLine("OnHistoryFilterCleared: ");
      manager.OnFavoritesFilterCleared += () => Console.WriteLine("OnFavoritesFilterCleared: ");

      Control uiThread = new Control();
      IntPtr handle = uiThread.Handle; // the calls below are made on this thread
      new Thread(() => {
        string line;
        while ((line = Console.ReadLine()) != null) {
          uiThread.Invoke(new Action(() => Call(manager, line)));
        }
        uiThread.Invoke(new Action(() => { manager.Close(); Application.ExitThread(); }));
      }) { IsBackground = true }.Start();
      Application.Run();
    }

    /// <summary>
    /// "Name arg1;arg2": calls the member of IClipboardManagerAX by name, as a script does.
    /// </summary>
    static void Call(IClipboardManagerAX manager, string line) {
      string[] call = line.Split(new char[] { ' ' }, 2);
      string arguments = call.Length > 1 ? call[1] : string.Empty;
      try {
        if (call[0] == "Feedback") {
          using (MessageBoxGiveFeedback box = new MessageBoxGiveFeedback(arguments)) {
            Console.WriteLine("-> " + box.ShowDialog());
          }
          return;
        }
        MethodInfo method = typeof(IClipboardManagerAX).GetMethod(call[0]);
        if (method == null) {
          throw new MissingMethodException("IClipboardManagerAX", call[0]);
        }
        ParameterInfo[] parameters = method.GetParameters();
        string[] values = arguments.Split(new char[] { ';' }, Math.Max(parameters.Length, 1));
        object[] converted = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++) {
          converted[i] = Convert.ChangeType(i < values.Length ? values[i] : string.Empty, parameters[i].ParameterType, CultureInfo.InvariantCulture);
        }
        object result = method.Invoke(manager, converted);
        if (method.ReturnType != typeof(void)) {
          Console.WriteLine("-> " + result);
        }
      } catch (Exception e) {
        Console.WriteLine((e.InnerException ?? e).Message);
      }
    }
  }
}
