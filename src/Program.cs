using Avalonia;
using Avalonia.ReactiveUI;

namespace PelviNix
{
    /// <summary>
    /// UseReactiveUI connects ReactiveUI to Avalonia, so view models deriving from ReactiveObject
    /// can run their work on the UI thread.
    /// </summary>
    static class Program
    {
        // Initialization code. Don't use any Avalonia, third-party APIs or any
        // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
        // yet and stuff might break.
        public static void Main(string[] args) => BuildAvaloniaApp()
            .StartWithClassicDesktopLifetime(args);

        // Avalonia configuration, don't remove; also used by visual designer.
        private static AppBuilder BuildAvaloniaApp()
            => AppBuilder.Configure<App>()
                .UsePlatformDetect()
                .LogToTrace()
                .UseReactiveUI();
    }
}
