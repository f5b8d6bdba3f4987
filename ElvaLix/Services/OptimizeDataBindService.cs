using System;
using System.Collections.Generic;

namespace ElvaLix.Services
{
    public class OptimizeDataBindService
    {
        public event Action<List<string>> Tags;
        public event Action<string> Tag;
        public event Action<string> Hashtags;
        public event Action<string> Title;
        public event Action<string> Description;
        public event Action Start_PendingTask;

        /// <summary>
        /// This event is broadcast whenever the state changes.
        /// This is used for Blazor components to trigger a re-render whenever the state
        /// changes but is not also triggered by actionsinside a Blazor component.
        /// </summary>
        public event Action OnChange;

        public void NotifyStateChanged() => OnChange?.Invoke();
        public void StartPendingTask()
        {
            Start_PendingTask?.Invoke();
        }
        public void AppendTags(List<string> tags)
        {
            Tags?.Invoke(tags);
        }
        public void AppendTag(string tag)
        {
            Tag?.Invoke(tag);
        }
        public void AppendHashTag(string hashtag)
        {
            Hashtags?.Invoke(hashtag);
        }

        public void AddTitle(string title)
        {
            Title?.Invoke(title);
        }
        public void AddDescription(string description)
        {
            Description?.Invoke(description);
        }
    }
}
