using CommunityToolkit.Mvvm.ComponentModel;

namespace Secure.Auth.Suite.Mobile.Infrastructure
{
    /// <summary>
    /// Absent from the first commit: the view models' and models' change-notifying base (OnPropertyChanged(name)).
    /// </summary>
    public class BindableObject : ObservableObject
    {
    }
}
