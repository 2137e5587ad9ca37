// Stands in for Unity's Debug: log lines go to the console (errors and warnings marked).
namespace UnityEngine
{
    public static class Debug
    {
        static readonly object gate = new object();
        static void Write(string prefix, object message)
        {
            lock (gate) { System.Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString())); System.Console.Out.Flush(); }
        }
        public static void Log(object message) => Write("", message);
        public static void LogError(object message) => Write("[Error] ", message);
    }
}
