// Stand-in for the device toast plug-in: prints the message and keeps the last one.
using System;

namespace ToastPlugin
{
    public static class ToastHelper
    {
        public static string last;

        public static void ShowToast(string message, bool isLong)
        {
            last = message;
            Console.WriteLine("Toast: " + message);
        }
    }
}
