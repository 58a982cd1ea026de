/*
 * Keeps the paging state of a list and a command for picking a page. The properties only raise
 * change notifications, and the command only calls the owner's callback, so the owner must update
 * PageNumber and PageCount itself.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Framework
{
    /// <summary>Paging of a list shown page by page; picking a page (PageChangedCommand) calls the owner's callback with its number.</summary>
    public class PagingConfig : ObservableObject
    {
        private int _PageNumber;
        private int _PageCount;
        private int _ItemsCountPerPage;

        public PagingConfig(int pageNumber, int itemsCountPerPage, Action<int> pageChanged)
        {
            _PageNumber = pageNumber;
            _ItemsCountPerPage = itemsCountPerPage;
            // The command's parameter is the chosen page number, which is passed straight to
            // pageChanged; the command has no can-execute check, so it stays enabled on every
            // page.
            PageChangedCommand = new RelayCommand<int>(pageChanged);
        }

        public IRelayCommand<int> PageChangedCommand { get; }

        public int PageNumber { get => _PageNumber; set => SetProperty(ref _PageNumber, value); }
        public int PageCount { get => _PageCount; set => SetProperty(ref _PageCount, value); }
        public int ItemsCountPerPage { get => _ItemsCountPerPage; set => SetProperty(ref _ItemsCountPerPage, value); }
    }
}
