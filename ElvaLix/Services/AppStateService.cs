using System;

namespace ElvaLix.Services
{
    /// <summary>
    /// Represents the state of the application.
    /// </summary>
    public class AppStateService
    {
        public bool IsUpgradedPopup { get; private set; }
        public bool IsInternetConnected { get; private set; } = true;
        public string TextToShowOnFooter { get; set; } = "Welcome To PeldaRa 6";

        /// <summary>
        /// This event is broadcast whenever the state changes.
        /// This is used for Blazor components to trigger a re-render whenever the state
        /// changes but is not also triggered by actionsinside a Blazor component.
        /// </summary>
        public event Action OnChange;
        /// <summary>
        /// Only NotifyHoverChanged raises this, never NotifyStateChanged, so footer text changes
        /// reach separate subscribers.
        /// </summary>
        public event Action OnHover;

        public void TogglePopup()
        {
            IsUpgradedPopup = !IsUpgradedPopup;
            NotifyStateChanged();
        }

        public void OpenInternetConnectionIssuePopup()
        {
            IsInternetConnected = false;
            NotifyStateChanged();
        }

        public void CloseInternetConnectionIssuePopup()
        {
            IsInternetConnected = true;
            NotifyStateChanged();
        }

        /// <summary>
        /// Does nothing when OnChange has no subscribers.
        /// </summary>
        public void NotifyStateChanged() => OnChange?.Invoke();

        /// <summary>
        /// Setting TextToShowOnFooter directly raises no event; only this path fires OnHover.
        /// </summary>
        public void NotifyHoverChanged(string newText)
        {
            TextToShowOnFooter = newText;
            OnHover?.Invoke();
        }
    }
}
