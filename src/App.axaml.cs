/*
 * Loads the application's XAML and, under a classic desktop lifetime, prepares a logs folder under
 * the base directory, records the bank code and joined launch arguments in UdmUnit, and then
 * builds the main window whose view model receives a web transaction, that bank code, a file
 * logger and the base directory.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using System;
using System.IO;
using System.Diagnostics;
using Avalonia.Markup.Xaml;
using PelraRex;
using PelviNix.Models;
using PelviNix.Service;
using static PelviNix.Models.Banks;

namespace PelviNix
{
    public class App : Application
    {
        public override void Initialize()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public override void OnFrameworkInitializationCompleted()
        {
            if (UdmUnit.DevDebug)
                Debugger.Launch();
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                var currentDomain = AppDomain.CurrentDomain;
                var logDirectory = Path.Combine(currentDomain.BaseDirectory, "logs");
                // The folder is created before the logger is given a path inside it.
                if (!Directory.Exists(logDirectory))
                    Directory.CreateDirectory(logDirectory);
                var logFilePath = Path.Combine(logDirectory, "log.txt");


                UdmUnit.BankCode = DenizBank.AcqId;
                // Arguments are joined with '&', so args a and b become "a&b"; with no arguments
                // the result is an empty string.
                UdmUnit.ExeParams = string.Join("&", desktop.Args ?? Array.Empty<string>());
                var wt = new WebTransaction(currentDomain.BaseDirectory);

                desktop.MainWindow = new MainWindow.MainWindow { DataContext = new MainWindow.MainWindowViewModel(wt, UdmUnit.BankCode, new Logger(logFilePath), currentDomain.BaseDirectory) };
            }
            base.OnFrameworkInitializationCompleted();
        }
    }
}
