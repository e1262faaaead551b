using System;
using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace PelviNix.Setup
{
    /// <summary>
    /// Builds the view for a view model: the type of the same name without "ViewModel".
    /// </summary>
    public class ViewLocator : IDataTemplate
    {
        public Control Build(object? data)
        {
            var name = data!.GetType().FullName!.Replace("ViewModel", "");
            var type = Type.GetType(name);

            if (type != null)
                return (Control) Activator.CreateInstance(type)!;

            return new TextBlock {Text = "Not Found: " + name};
        }

        public bool Match(object? data)
        {
            return data is ViewModelBase;
        }
    }
}
