using DalbeDex.Core.DataContexts;
using DalbeDex.Core.Services;
using DalbeDex.Core.Services.Dtos;
using DalbeDex.Services.Dtos;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DalbeDex.Core
{
    /// <summary>
    /// Handlers for UpdateList; a handler left unset is skipped.
    /// </summary>
    public class UpdateContext<T> where T : IDDto
    {
        public Func<T, Task> OnAdd { get; set; }
        public Func<T, T, Task> OnUpdate { get; set; }
        public Func<T, Task> OnRemove { get; set; }
    }

    /// <summary>
    /// Base of every data context: property notification, locale changes and the local copies of
    /// server files.
    /// </summary>
    public class DataContextBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns true when the value changed and the change was raised.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(name);
            return true;
        }

        /// <summary>
        /// Raises the change even when the same value is assigned again.
        /// </summary>
        protected void SetPropertyChanged<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            OnPropertyChanged(name);
        }

        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(GetPropertyName(property));
        }

        /// <summary>
        /// An empty name tells the bindings that every property changed.
        /// </summary>
        public void OnAllPropertyChanged()
        {
            OnPropertyChanged(string.Empty);
        }

        public string GetPropertyName<T>(Expression<Func<T>> property)
        {
            var body = property.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            return ((MemberExpression)body).Member.Name;
        }

        public void ChangeLocale(LocaleContext locale)
        {
            OnLocaleChanged(locale);
        }

        protected virtual void OnLocaleChanged(LocaleContext locale)
        {
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// The local copy of a server file sits in the folder under the file ID. The old copy is
        /// removed when the file is gone or changed; the new one is downloaded when its copy is
        /// missing.
        /// </summary>
        protected async Task UpdateFile(FileDto old, FileDto @new, FennelinFolder folder, bool download = true)
        {
            if (!old.IsEmpty() && (@new == null || old.ID != @new.ID || old.Ts != @new.Ts))
            {
                folder.DeleteFile(old.ID);
                // Infos are stored with their extension.
                folder.DeleteFile(old.ID, "*");
            }

            if (download && !@new.IsEmpty() && !folder.Exists(@new.ID))
                await ServerConnection.Instance.GetFileFromApiUrl(folder.GetPath(@new.ID), @new.Url);
        }

        /// <summary>
        /// Matches the items by ID, one by one; a null list counts as empty.
        /// </summary>
        protected async Task UpdateList<T>(List<T> old, List<T> @new, UpdateContext<T> ctx) where T : IDDto
        {
            old = old ?? new List<T>();
            @new = @new ?? new List<T>();

            foreach (var item in @new)
            {
                var oldItem = old.Find(o => o.ID == item.ID);
                if (oldItem == null)
                {
                    if (ctx.OnAdd != null)
                        await ctx.OnAdd(item);
                }
                else if (ctx.OnUpdate != null)
                    await ctx.OnUpdate(oldItem, item);
            }

            foreach (var item in old)
            {
                if (ctx.OnRemove != null && !@new.Exists(n => n.ID == item.ID))
                    await ctx.OnRemove(item);
            }
        }

        /// <summary>
        /// Null outside a running FennelinApplication.
        /// </summary>
        public ApplicationContext Application => FennelinApplication.Current?.Context;
    }
}
