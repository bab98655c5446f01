/*
 * Observable list of option pages, used as OptionWindow's data context.
 */
using System.Collections.ObjectModel;

namespace Thorlabs.WPF.SharedLibrary.Option
{
    public class OptionService : ObservableCollection<OptionModel>
    {
    }
}
