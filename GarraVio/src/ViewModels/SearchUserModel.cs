/*
 * Holds the search bar's text and the members found; setting either property raises
 * PropertyChanged even when the value is unchanged, with the property's name filled in by
 * CallerMemberName so bound views reread it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GarraVio.Models;

namespace GarraVio.ViewModels
{
    /// <summary>
    /// Inviter search: the search bar's text and the members found by the last search.
    /// </summary>
    public class SearchUserModel : INotifyPropertyChanged
    {
        string searchText;

        ObservableCollection<UserSearchResponseModel> users = new ObservableCollection<UserSearchResponseModel>();

        public event PropertyChangedEventHandler PropertyChanged;

        public string SearchText
        {
            get { return searchText; }
            set { searchText = value; OnPropertyChanged(); }
        }

        public ObservableCollection<UserSearchResponseModel> Users
        {
            get { return users; }
            // Replacing the whole collection raises PropertyChanged here, while adding or removing
            // items is reported only by the collection's own change events.
            set { users = value; OnPropertyChanged(); }
        }

        void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
