using System;
using UnityEngine;

namespace InMobiAds.Api
{
    /// <summary>
    /// In mobi ad event args.
    /// </summary>
    public class AdInteractionEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }
    }

    /// <summary>
    /// Ad load failed event args.
    /// </summary>
    public class AdLoadFailedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>The error.</value>
        public string Error { get; set; }
    }

    /// <summary>
    /// Ad reward action completed event args.
    /// </summary>
    public class AdRewardActionCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the rewards.
        /// </summary>
        /// <value>The rewards.</value>
        public string Rewards { get; set; }
    }
}
