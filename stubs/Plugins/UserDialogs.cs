// Stand-in for Acr.UserDialogs: headless dialogs that record and print what the user would see.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Clear, Gradient, None }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public Action OnAction { get; set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public Action<bool> OnAction { get; set; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }
        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
    }

    /// <summary>One thing shown to the user. Kind is "Alert", "Confirm" or "Toast" (loading overlays are not recorded, see UserDialogs.IsLoading).</summary>
    public class DialogMessage
    {
        public string Kind { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        /// <summary>For a Confirm: the answer given.</summary>
        public bool? Answer { get; set; }
        public override string ToString() => $"[{Kind}] {(string.IsNullOrEmpty(Title) ? "" : Title + ": ")}{Message}{(Answer.HasValue ? " -> " + (Answer.Value ? "OK" : "Cancel") : "")}";
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        IDisposable Alert(AlertConfig config);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null);
        IDisposable Confirm(ConfirmConfig config);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        IDisposable Toast(ToastConfig config);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
    }

    /// <summary>
    /// Entry point. Test hooks: <see cref="Messages"/> (everything shown, in order), <see cref="MessageShown"/>,
    /// <see cref="ConfirmAnswer"/> (what every Confirm answers, default true), <see cref="IsLoading"/>/<see cref="LoadingTitle"/>,
    /// <see cref="PrintToConsole"/>, and <see cref="Reset"/>.
    /// </summary>
    public static class UserDialogs
    {
        static readonly List<DialogMessage> messages = new List<DialogMessage>();

        public static IUserDialogs Instance { get; set; } = new HeadlessUserDialogs();
        public static bool ConfirmAnswer { get; set; } = true;
        public static bool PrintToConsole { get; set; } = true;
        public static bool IsLoading { get; internal set; }
        public static string LoadingTitle { get; internal set; }
        public static event Action<DialogMessage> MessageShown;

        /// <summary>A copy of all messages shown so far.</summary>
        public static List<DialogMessage> Messages { get { lock (messages) return new List<DialogMessage>(messages); } }

        public static void Reset()
        {
            lock (messages) messages.Clear();
            ConfirmAnswer = true; IsLoading = false; LoadingTitle = null;
        }

        internal static void Record(string kind, string title, string message, bool? answer = null)
        {
            var m = new DialogMessage { Kind = kind, Title = title, Message = message, Answer = answer };
            lock (messages) messages.Add(m);
            if (PrintToConsole) Console.WriteLine(m.ToString());
            MessageShown?.Invoke(m);
        }
    }

    /// <summary>Records every dialog through UserDialogs.Record; nothing waits for a user.</summary>
    public class HeadlessUserDialogs : IUserDialogs
    {
        static readonly IDisposable Nothing = new Done();
        class Done : IDisposable { public void Dispose() { } }

        public IDisposable Alert(string message, string title = null, string okText = null) => Alert(new AlertConfig { Message = message, Title = title, OkText = okText });
        public IDisposable Alert(AlertConfig config)
        {
            UserDialogs.Record("Alert", config.Title, config.Message);
            config.OnAction?.Invoke();
            return Nothing;
        }
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) { Alert(message, title, okText); return Task.CompletedTask; }
        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null) { Alert(config); return Task.CompletedTask; }

        public IDisposable Confirm(ConfirmConfig config)
        {
            bool answer = UserDialogs.ConfirmAnswer;
            UserDialogs.Record("Confirm", config.Title, config.Message, answer);
            config.OnAction?.Invoke(answer);
            return Nothing;
        }
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
            => ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText, CancelText = cancelText }, cancelToken);
        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            bool answer = UserDialogs.ConfirmAnswer;
            UserDialogs.Record("Confirm", config.Title, config.Message, answer);
            config.OnAction?.Invoke(answer);
            return Task.FromResult(answer);
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => Toast(new ToastConfig(title));
        public IDisposable Toast(ToastConfig config) { UserDialogs.Record("Toast", null, config.Message); return Nothing; }

        public void ShowLoading(string title = null, MaskType? maskType = null) => Loading(title, null, null, true, maskType);
        public void HideLoading() { UserDialogs.IsLoading = false; UserDialogs.LoadingTitle = null; }
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var d = new ProgressDialog { Title = title };
            if (show) d.Show();
            return d;
        }

        class ProgressDialog : IProgressDialog
        {
            public string Title { get; set; }
            public bool IsShowing { get; private set; }
            public void Show()
            {
                IsShowing = true; UserDialogs.IsLoading = true; UserDialogs.LoadingTitle = Title;
            }
            public void Hide() { if (IsShowing) { IsShowing = false; UserDialogs.IsLoading = false; UserDialogs.LoadingTitle = null; } }
            public void Dispose() => Hide();
        }
    }
}
