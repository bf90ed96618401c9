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
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
    }

    /// <summary>One thing shown to the user. Kind is "Alert" or "Confirm"; loading overlays are not recorded.</summary>
    public class DialogMessage
    {
        public string Kind { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        /// <summary>For a Confirm: the answer given.</summary>
        public bool? Answer { get; set; }
        public override string ToString() => $"[{Kind}] {(string.IsNullOrEmpty(Title) ? "" : Title + ": ")}{Message}{(Answer.HasValue ? " -> " + (Answer.Value ? "OK" : "Cancel") : "")}";
    }

    public interface IProgressDialog : IDisposable { }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        IDisposable Alert(AlertConfig config);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
    }

    /// <summary>
    /// Entry point. Test hooks: <see cref="Messages"/> (everything shown, in order) and
    /// <see cref="ConfirmAnswer"/> (what every Confirm answers, default true).
    /// </summary>
    public static class UserDialogs
    {
        static readonly List<DialogMessage> messages = new List<DialogMessage>();

        public static IUserDialogs Instance { get; set; } = new HeadlessUserDialogs();
        public static bool ConfirmAnswer { get; set; } = true;

        /// <summary>A copy of all messages shown so far.</summary>
        public static List<DialogMessage> Messages { get { lock (messages) return new List<DialogMessage>(messages); } }

        internal static void Record(string kind, string title, string message, bool? answer = null)
        {
            var m = new DialogMessage { Kind = kind, Title = title, Message = message, Answer = answer };
            lock (messages) messages.Add(m);
            Console.WriteLine(m.ToString());
        }
    }

    /// <summary>Records and prints every dialog through UserDialogs.Record; nothing waits for a user.</summary>
    public class HeadlessUserDialogs : IUserDialogs
    {
        class Overlay : IProgressDialog { public void Dispose() { } }

        public IDisposable Alert(string message, string title = null, string okText = null) => Alert(new AlertConfig { Message = message, Title = title, OkText = okText });
        public IDisposable Alert(AlertConfig config)
        {
            UserDialogs.Record("Alert", config.Title, config.Message);
            return new Overlay();
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            bool answer = UserDialogs.ConfirmAnswer;
            UserDialogs.Record("Confirm", config.Title, config.Message, answer);
            return Task.FromResult(answer);
        }

        public void ShowLoading(string title = null, MaskType? maskType = null) { }
        public void HideLoading() { }
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) => new Overlay();
    }
}
