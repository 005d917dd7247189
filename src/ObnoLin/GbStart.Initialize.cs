using NorraLix;

namespace ObnoLin
{
    public partial class GbStart
    {
        /// <summary>
        /// Runs once when AutoCAD loads the add-in: the menu and the paths, then the subscriptions
        /// that SetupPalette does not make.
        /// </summary>
        public void Initialize()
        {
            new CommonInitializer().InitializeApp(CommonProperties.ApplicationGbCSMenuName,
                CommonProperties.ApplicationPath, CommonProperties.ApplicationGbCSMenuFullPath);

            _eventHandlers.SubscribeDocumentLifecycle();
            _eventHandlers.SubscribeDocumentEvents();
            _eventHandlers.SubscribePaletteVisibility(ContourPalette);
        }
    }
}
