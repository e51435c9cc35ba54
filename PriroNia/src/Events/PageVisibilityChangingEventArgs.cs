/*
 * Event data naming a page model type and the visibility state that its page is changing to. Both
 * values are supplied through the constructor.
 */
using PriroNia.Models;
using System;

namespace PriroNia.Events
{
    public class PageVisibilityChangingEventArgs : EventArgs
    {
        public PageVisibilityChangingEventArgs(Type pageModelType, PageVisibilityChangingState visibilityState)
        {
            PageModelType = pageModelType;
            VisibilityState = visibilityState;
        }

        public Type PageModelType { get; set; }

        public PageVisibilityChangingState VisibilityState { get; set; }
    }

}
