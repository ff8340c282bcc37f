/*
 * Holders for settings rows: the generic base fixes which ISettingItem type each holder binds, and
 * the section holder shows a title and runs the bound item's command when the title is tapped. It
 * keeps only a weak reference to the item last bound.
 */
using System;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using SellOutApp.Core.ViewModels.Items;

namespace SellOutApp.Droid.Helpers.SettingsItemViewHolders
{
    public abstract class SettingsItemViewHolder<T> : RecyclerView.ViewHolder
        where T : ISettingItem
    {
        public SettingsItemViewHolder(View itemView) : base(itemView)
        {
        }

        public abstract void Bind(T settingsSection);
    }

    public class SectionSettingsItem : SettingsItemViewHolder<SettingsItemViewModel>
    {
        public TextView titleTextView;

        private WeakReference<SettingsItemViewModel> weakReference;

        public SectionSettingsItem(View itemView)
            : base(itemView)
        {
            this.titleTextView = itemView.FindViewById<TextView>(Resource.Id.titleLable);
        }

        private SettingsItemViewModel SettingsSectionViewModel
        {
            get
            {
                weakReference.TryGetTarget(out var viewModel);
                return viewModel;
            }
        }

        public override void Bind(SettingsItemViewModel settingsSection)
        {
            titleTextView.Text = settingsSection.Title;
            weakReference = new WeakReference<SettingsItemViewModel>(settingsSection);

            // Removing before adding keeps exactly one handler on the title however often a
            // recycled holder is rebound.
            titleTextView.Click -= TitleTextView_Click;
            titleTextView.Click += TitleTextView_Click;
        }

        private void TitleTextView_Click(object sender, System.EventArgs e)
        {
            // Runs the command of the item most recently bound, not the one bound when the handler
            // was first added.
            SettingsSectionViewModel.Command.Execute();
        }
    }
}
