// Stand-in for Xamarin.Essentials' Launcher: the address is handed to the platform (Device.OpenUri), which the
// Android stand-in lists as opened on the device screen.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Device.OpenUri(new Uri(uri));
            return Task.CompletedTask;
        }
    }
}
