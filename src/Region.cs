/*
 * Holds the view and view model currently shown in one named region. It raises PropertyChanged
 * with the property name supplied by CallerMemberName whenever either value changes.
 */
using LiteRegion.Core;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LiteRegion.WPF
{
    public class Region : IRegion, INotifyPropertyChanged
    {
        private object? _currentView;
        public object? CurrentView
        {
            get => _currentView;
            set
            {
                // Compares by reference, so assigning the same instance again raises no event and
                // the attached control keeps its content.
                if (_currentView != value)
                {
                    _currentView = value;
                    OnPropertyChanged();
                }
            }
        }

        private object? _currentViewModel;
        public object? CurrentViewModel
        {
            get => _currentViewModel;
            set
            {
                if (_currentViewModel != value)
                {
                    _currentViewModel = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
