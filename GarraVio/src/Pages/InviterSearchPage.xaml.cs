/*
 * Search screen for picking an inviter. Pressing search clears the bound list, runs SearchService
 * through WebClientHelper.InvokeSafe and refills the view model. Tapping a result swaps this page
 * for RegisterPage with that user's XmlId.
 */
using System;
using System.Collections.Generic;
using GarraVio.ViewModels;
using GarraVio.Services;
using GarraVio.Helpers;
using Xamarin.Forms;
using GarraVio.Models;

namespace GarraVio.Pages
{
    public partial class InviterSearchPage : ContentPage
    {
        SearchUserModel vm = new SearchUserModel();

        public InviterSearchPage()
        {
            InitializeComponent();

            BindingContext = vm;

            SearchFor.SearchButtonPressed += async (sender, e) =>
            {
                ActivityIndicator.IsVisible = true;
                // Cleared before the request, so earlier results disappear even if the search then
                // fails.
                vm.Users.Clear();
                var result = await WebClientHelper.InvokeSafe(SearchUsers, this);

                if (!result.IsSuccess)
                {
                    ActivityIndicator.IsVisible = false;
                    return;
                }

                // Replaced with a new collection instead of being filled in place; a null result
                // becomes an empty list.
                vm.Users = new System.Collections.ObjectModel.ObservableCollection<UserSearchResponseModel>(result.Result ?? new List<UserSearchResponseModel>());

                ActivityIndicator.IsVisible = false;
            };

            UsersList.ItemSelected += async (sender, e) =>
            {
                if(e.SelectedItem == null)
                {
                    return;
                }
                // Inserting RegisterPage below this page and then popping replaces the search
                // page, so going back skips it.
                Navigation.InsertPageBefore(new RegisterPage(((UserSearchResponseModel)e.SelectedItem).XmlId), this);
                await Navigation.PopAsync();
            };
        }

        private async System.Threading.Tasks.Task<IEnumerable<UserSearchResponseModel>> SearchUsers() 
        {
            return await SearchService.SearchUsers(vm.SearchText);
        }
    }
}
