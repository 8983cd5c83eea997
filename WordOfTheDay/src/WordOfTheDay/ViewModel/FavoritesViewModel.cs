/*
 * View model for the favorites page: it holds fixed page titles, the favorites collection bound to
 * the list, and the current favorite. It changes storage through GeneralController before it
 * updates the in-memory collection. Both settable properties ignore assignment of the same
 * reference; otherwise they raise a change notification that is also broadcast through the MVVM
 * Light messenger.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using SoldaVan.WordOfTheDay.Logic;
using SoldaVan.WordOfTheDay.Model;

namespace WordOfTheDay.ViewModel
{
    public class FavoritesViewModel : ViewModelBase
    {
        public const string FavoritesPropertyName = "Favorites";
        public const string CurrentFavoritePropertyName = "CurrentFavorite";

        private string mApplicationTitle = "word of the day";
        public string ApplicationTitle { get { return mApplicationTitle; } }

        private string mPageName = "favorites";
        public string PageName { get { return mPageName; } }

        private ObservableCollection<FavoriteModel> mFavorites = new ObservableCollection<FavoriteModel>();
        public ObservableCollection<FavoriteModel> Favorites
        {
            get { return mFavorites; }
            set
            {
                // This is a reference comparison, so a different collection with equal contents
                // still raises a notification.
                if (mFavorites == value)
                {
                    return;
                }

                var oldValue = mFavorites;
                mFavorites = value;
                RaisePropertyChanged(FavoritesPropertyName, oldValue, value, true);
            }
        }

        private FavoriteModel mCurrentFavorite = new FavoriteModel();
        public FavoriteModel CurrentFavorite
        {
            get { return mCurrentFavorite; }
            set
            {
                if (mCurrentFavorite == value)
                {
                    return;
                }

                var oldValue = mCurrentFavorite;
                mCurrentFavorite = value;
                RaisePropertyChanged(CurrentFavoritePropertyName, oldValue, value, true);
            }
        }

        public FavoritesViewModel()
        {
            mFavorites = new ObservableCollection<FavoriteModel>();
        }

        public void RetrieveFavorites()
        {
            // Replaces the list with a new, word-sorted collection from storage, which is never
            // null; the property tells the bound list.
            Favorites = GeneralController.RetrieveFavorites();
        }

        public void DeleteFavorite(object favorite)
        {
            if (favorite is FavoriteModel)
            {
                // Deletion in storage is by calendar day, so it removes every stored favorite on
                // that day, while the collection loses only this one instance.
                GeneralController.DeleteFavorite((favorite as FavoriteModel).Date);
                // Removing from the existing collection, rather than reloading, lets the bound
                // list update without replacing Favorites.
                mFavorites.Remove(favorite as FavoriteModel);
            }
        }
    }
}
