/*
 * Lists warranty events in a RecyclerView, one WarrantyEventViewHolder per event, copying
 * location, nation, date and type text into each row and choosing its icon from the event type.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using SellOutApp.Core.WarrantyCheck;
using SellOutApp.Droid.Helpers;

namespace SellOutApp.Droid.Views.Adapters
{
    internal class WarrantyEventAdapter : RecyclerView.Adapter
    {
        public override int ItemCount => _warrantyEvents.Count;
        private readonly List<GenericEventDto> _warrantyEvents;

        public WarrantyEventAdapter(IEnumerable<GenericEventDto> warrantyEvents)
        {
            // ToList copies the events once, so later changes to the source sequence do not reach
            // the list.
            _warrantyEvents = warrantyEvents.ToList();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            => new WarrantyEventViewHolder(LayoutInflater.From(parent.Context)
                                                         .Inflate(Resource.Layout.item_warranty_check_history, parent, false));

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var warrantyHolder = holder as WarrantyEventViewHolder;
            var currentItem = _warrantyEvents[position];

            warrantyHolder.POS.Text = currentItem.ItemLocationString;
            warrantyHolder.SalesOrg.Text = currentItem.ItemNationString;
            warrantyHolder.Date.Text = currentItem.DateString;
            warrantyHolder.EventType.Text = currentItem.Type;

            // Exact, case-sensitive match on Type: "Begin Warranty" and "End Warranty" get their
            // own icons, and any other value, null included, gets the PrivateRepairIcon drawable.
            warrantyHolder.EventIcon.SetImageResource(
                currentItem.Type switch
                {
                    "Begin Warranty" => Resource.Drawable.StartDateIcon,
                    "End Warranty" => Resource.Drawable.EndDateIcon,
                    _ => Resource.Drawable.PrivateRepairIcon,
                });
        }
    }
}
