/*
 * Adds an action for resuming the camera to the base popup parameters.
 */
using System;

namespace PriroNia.Models
{
    public class ScanCompletePopupParams : PopupParams
    {
        public Action ResumeCamera { get; set; }
    }
}
