/*
 * Empty base giving view models ReactiveUI's change notification through ReactiveObject.
 */
using ReactiveUI;


namespace PelviNix.Setup
{
    public class ViewModelBase : ReactiveObject
    {

    }
}
