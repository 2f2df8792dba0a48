// Stands in for Android's launcher: starts the main activity, then prints the pages on screen
// and the alerts shown.
using System;
using System.Threading;
using Android.App;
using GS_PflanzenCMS.Fotos.Droid;
using Xamarin.Forms.Platform.Android;

Activity.Start<MainActivity>();
// Pages load as they appear; their alerts come shortly after.
Thread.Sleep(1000);
foreach (var page in FormsAppCompatActivity.VisiblePages)
    Console.WriteLine(page.Title);
foreach (var dialog in Dialogs.Shown)
    Console.WriteLine(dialog);
