/*
 * Builds the app's tabbed main page from its XAML and sets the MonkeyCache application id used by
 * the file-store Barrel.
 */
using Newtonsoft.Json;
using DrareVia.Models;
using DrareVia.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PhoneNumbers;
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System.ComponentModel;
using DrareVia.Services;
using MonkeyCache.FileStore;

namespace DrareVia.Views
{
    [DesignTimeVisible(false)]
    public partial class MainPage : TabbedPage
    {
        public MainPage()
        {
            InitializeComponent();
            // MonkeyCache needs this id set before its barrel is first used, because the id names
            // the cache folder.
            Barrel.ApplicationId = "LANTALIA";
        }
    }
}
