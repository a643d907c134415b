namespace Teldelix.Dalvatia.Networking
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The network event.
    /// </summary>
    public sealed class NetworkEvent
    {
        /// <summary>
        /// The _data.
        /// </summary>
        private IDictionary<string, object> _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkEvent"/> class.
        /// </summary>
        /// <param name="eventData">
        /// The event data.
        /// </param>
        public NetworkEvent(IDictionary<string, object> eventData = null)
        {
            if (eventData != null)
            {
                // The input dictionary is copied, so later changes by the caller do not affect
                // this event.
                this._data = new Dictionary<string, object>(eventData);
            }
            else
            {
                this._data = new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// Gets or sets event type.
        /// </summary>
        public NetworkEventType EventType { get; set; }

        /// <summary>
        /// Gets or sets player id.
        /// </summary>
        public Guid PlayerID { get; set; }

        /// <summary>
        /// Gets or sets event id.
        /// </summary>
        public int EventID { get; set; }

        /// <summary>
        /// Gets data.
        /// </summary>
        public IDictionary<string, object> Data
        {
            get
            {
                return this._data;
            }
        }

        /// <summary>
        /// The serialize.
        /// </summary>
        /// <returns>
        /// The serialize.
        /// </returns>
        public IDictionary<string, object> Serialize()
        {
            // The reserved "__" keys are added with Add, which throws if the data already holds a
            // key with the same name.
            Dictionary<string, object> serializedData = new Dictionary<string, object>(this._data);

            serializedData.Add("__eventType", (int)this.EventType);
            serializedData.Add("__playerId", this.PlayerID.ToString());
            serializedData.Add("__eventId", this.EventID);

            return serializedData;     
        }

        /// <summary>
        /// The deserialize.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public void Deserialize(IDictionary<string, object> source)
        {
            Dictionary<string, object> deserializedData = new Dictionary<string, object>(source);

            // Each reserved key must be present and of the expected type (a boxed int or a Guid
            // string), or this throws.
            this.EventType = (NetworkEventType)(int)source["__eventType"];
            this.PlayerID = new Guid(source["__playerId"] as string);
            this.EventID = (int)source["__eventId"];

            // The reserved keys are stripped so Data holds only payload entries, matching what was
            // there before Serialize.
            deserializedData.Remove("__eventType");
            deserializedData.Remove("__playerId");
            deserializedData.Remove("__eventId");

            this._data = deserializedData;           
        }
    }
}
