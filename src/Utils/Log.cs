/*
 * Static front for verbose logging that forwards each message to one replaceable ILogger, by
 * default a WindowsLog whose V does nothing. The VT, VM and VTM variants add the thread id, the
 * calling method, or both, before the message, and all of them use the shared TAG.
 */
using System;
using System.Reflection;
using System.Threading;

namespace XT3000PrinterLibrary.Utils
{
    public static class Log
    {
        private static ILogger Logger = new WindowsLog();
        private static readonly string TAG = Global.LOG_FOLDER_NAME;


        /// <summary>
        /// Passing null silences logging, since every call reaches Logger through ?.
        /// </summary>
        public static void SetLogger(ILogger logger)
        {
            Logger = logger;
        }

        public static void V(string tag, string message)
        {
            Logger?.V(tag, message);
        }

        public static void V(string message)
        {
            Logger?.V(TAG, message);
        }

        public static void VT(string message)
        {
            // Thread 5 with message "ok" produces "t(5): ok".
            Logger?.V(TAG, $"t({GetCurrentThreadId()}): {message}");
        }

        public static void VM(string message)
        {
            Logger?.V(TAG, $"{GetCallingMethodFullName()}: {message}");
        }

        public static void VTM(string message)
        {
            Logger?.V(TAG, $"t({GetCurrentThreadId()})/{GetCallingMethodFullName()}: {message}");
        }

        private static int GetCurrentThreadId()
        {
            return Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Frame 0 is this method and frame 1 is VM or VTM, so frame 2 is their caller. A call from
        /// any other depth would name the wrong method.
        /// </summary>
        private static String GetCallingMethodFullName()
        {
            MethodBase mb = new System.Diagnostics.StackTrace().GetFrame(2).GetMethod();
            return mb.ReflectedType.Name + "." + mb.Name;
        }
    }

     /// <summary>
     /// V has an empty body, so the default logger drops every message until SetLogger replaces it.
     /// </summary>
     class WindowsLog : ILogger
    {
        public void V(string tag, string message)
        {
        }
    }
}
