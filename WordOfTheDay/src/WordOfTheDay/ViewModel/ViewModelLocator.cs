using System.Windows;
using Microsoft.Phone.Controls;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace WordOfTheDay.ViewModel
{
  /// <summary>
  /// This class contains references to the various ViewModels used in this app.
  /// Use the static values for design-time-safe operation. 
  /// </summary>
  /// <example>Dim vm as ViewModelLocator = new ViewModelLocator</example>
  public class ViewModelLocator
  {
    /// <summary>
    /// Static fields make every locator instance share one view model of each kind for the whole
    /// app.
    /// </summary>
    private static MainViewModel _main;
    private static FavoritesViewModel _favorites;
    private static SettingsViewModel _settings;

    /// <summary>
    /// Initializes a new instance of the ViewModelLocator class.
    /// </summary>
    public ViewModelLocator()
    {
      // Each Create call does nothing when its instance already exists, so building several
      // locators never replaces a live view model.
      CreateMain();
      CreateFavorites();
      CreateSettings();
    }

    #region Main Implementation
    /// <summary>
    /// Gets the statically-created MainViewModel instance.
    /// </summary>
    public static MainViewModel MainStatic
    {
      // A later read recreates the view model after ClearMain has nulled it, so the instance seen
      // after a clear is a new one.
      get
      {
        // Force a Main View Model to be created
        if(_main == null) 
          CreateMain();
        return _main;
      }
    }
    /// <summary>
    /// Gets the Main property used for databinding.
    /// </summary>
    public MainViewModel Main
    {
      get
      {
        // Binding reads through the static getter so markup and code share the same instance.
        return MainStatic;
      }
    }
    #endregion

    #region Favorites Implementation
    /// <summary>
    /// Gets the statically-created FavoritesViewModel instance.
    /// </summary>
    public static FavoritesViewModel FavoritesStatic
    {
      get
      {
        // Force a Favorites View Model to be created
        if(_favorites == null)
          CreateFavorites();
        return _favorites;
      }
    }
    /// <summary>
    /// Gets the Favorites property used for databinding.
    /// </summary>
    public FavoritesViewModel Favorites
    {
      get
      {
        return FavoritesStatic;
      }
    }
    #endregion

    #region Settings Implementation
    /// <summary>
    /// Gets the statically-created SettingsViewModel instance.
    /// </summary>
    public static SettingsViewModel SettingsStatic
    {
      get
      {
        // Force a Settings View Model to be created
        if(_settings == null)
          CreateSettings();
        return _settings;
      }
    }
    /// <summary>
    /// Gets the Settings property used for databinding.
    /// </summary>
    public SettingsViewModel Settings
    {
      get
      {
        return SettingsStatic;
      }
    }
    #endregion

    #region Clear
    /// <summary>
    /// Clears the static MainViewModel instance.
    /// </summary>
    public static void ClearMain()
    {
      // Calling this when _main is already null throws, so it must not run twice without a Create
      // or a read in between.
      _main.Cleanup();

      // Clear the field.
      _main = null;
    }

    /// <summary>
    /// Clears the static FavoritesViewModel instance.
    /// </summary>
    public static void ClearFavorites()
    {
      // Like ClearMain, this throws if the favorites view model was already cleared.
      _favorites.Cleanup();

      // Clear the field.
      _favorites = null;
    }

    /// <summary>
    /// Clears the static SettingsViewModel instance.
    /// </summary>
    public static void ClearSettings()
    {
      // Like ClearMain, this throws if the settings view model was already cleared.
      _settings.Cleanup();

      // Clear the field.
      _settings = null;
    }
    #endregion

    #region Create
    /// <summary>
    /// Provides a static MainViewModel instance.
    /// </summary>
    public static void CreateMain()
    {
      // The null check keeps repeated calls from discarding an instance that bindings still hold.
      if (_main == null)
      {
        _main = new MainViewModel();
      }
    }

    /// <summary>
    /// Provides a static FavoritesViewModel instance.
    /// </summary>
    public static void CreateFavorites()
    {
      if (_favorites == null)
      {
        _favorites = new FavoritesViewModel();
      }
    }

    /// <summary>
    /// Provides a static SettingsViewModel instance.
    /// </summary>
    public static void CreateSettings()
    {
      if (_settings == null)
      {
        _settings = new SettingsViewModel();
      }
    }
    #endregion

    /// <summary>
    /// Cleans up all the resources.
    /// </summary>
    public static void Cleanup()
    {
      // If one Clear throws because its field is null, the clears after it do not run.
      ClearMain();
      ClearFavorites();
      ClearSettings();
    }
  }
}
