namespace Torsavex.Licensing
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents an optional feature of a <see cref="License"/>.
    /// </summary>
    public class Feature : IObservableObject
    {
        #region private members fields
        private string id;
        private string featureName;
        private string description;
        private DateTime? expireDate;
        private byte[] data;
        private byte[] key;
        private List<IObjectListener> listeners = new List<IObjectListener>();
        #endregion

        #region Constructors

        /// <summary>
        /// Prevents a default instance of the <see cref="Feature"/> class from being created.
        /// </summary>
        protected Feature()
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="Feature"/> class.
        /// </summary>
        /// <param name="name">The name of the feature being added to the license.</param>
        public Feature(string name) : this()
        {
            if (name == null)
                throw new ArgumentNullException("name");
            this.featureName = name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Feature"/> class.
        /// </summary>
        /// <param name="name">The name of the feature being added to the license.</param>
        /// <param name="data">The data associated with this feature.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name" /> or <paramref name="data"/> is <c>null</c></exception>
        public Feature(string name, byte[] data) : this()
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (data == null)
                throw new ArgumentNullException("data");
            this.featureName = name;
            this.data = data;
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="Feature"/> class.
        ///</summary>
        ///<param name="other">The feature from which this instance is copied.</param>
        ///<exception cref="ArgumentNullException">
        /// <paramref name="other"/> is <see langword="null"/>.</exception>
        public Feature(Feature other)
        {
            if (other == null)
                throw new ArgumentNullException("other");
            this.id = other.id;
            this.featureName = other.featureName;
            this.description = other.description;
            this.expireDate = other.expireDate;
            if (other.data != null)
            {
                this.data = (byte[])other.data.Clone();
            }
            if (other.key != null)
                this.key = (byte[])other.key.Clone();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the id of the feature on the license storage.
        /// </summary>
        /// <value>The unique ID.</value>
        public virtual string Id
        {
            get
            {
                Notify(featureName, "Id");
                return this.id;
            }
            set { this.id = value; }
        }

        /// <summary>
        /// Gets or sets the name of the feature.
        /// </summary>
        /// <value>The name.</value>
        public virtual string Name
        {
            get
            {
                Notify(featureName, "Name");
                return this.featureName;
            }
            set { this.featureName = value; }
        }

        /// <summary>
        /// Gets or sets the description of the feature.
        /// </summary>
        /// <value>The description.</value>
        public virtual string Description
        {
            get {
                Notify(featureName, "Description");
                return this.description;
            }
            set { this.description = value; }
        }

        /// <summary>
        /// Gets or sets the date when the feature stops being valid.
        /// </summary>
        /// <value>The expire date.</value>
        public virtual DateTime? ExpireDate
        {
            get
            {
                Notify(featureName, "ExpireDate");
                return this.expireDate;
            }
            set { this.expireDate = value; }
        }

        /// <summary>
        /// Gets or sets the data associated with this feature.
        /// </summary>
        /// <value>The data.</value>
        public virtual byte[] Data
        {
            get
            {
                Notify(featureName, "Data");
                return this.data;
            }
            set { this.data = value; }
        }

        /// <summary>
        /// Gets or sets the key associated with this feature.
        /// </summary>
        /// <value>The key.</value>
        public virtual byte[] Key
        {
            get
            {
                Notify(featureName, "Key");
                return this.key;
            }
            set { this.key = value; }
        }

        #endregion

        /// <summary>
        /// Gets the listeners collection associated with this instance of the Feature class.
        /// </summary>
        public virtual IEnumerable<IObjectListener> Listeners
        {
            get { return listeners; }
        }

        /// <summary>
        /// Attaches the specified listener instance to this <see cref="Feature" /> instance.
        /// </summary>
        /// <param name="listener">
        /// The listener instance which wants to be notified about the events related to this <see cref="Feature"/> instance.
        /// </param>
        public virtual void Attach(IObjectListener listener)
        {
            if (listener == null)
                throw new ArgumentNullException("listener");
            listeners.Add(listener);
        }

        /// <summary>
        /// Detaches the specified listener instance from this <see cref="Feature"/> instance.
        /// </summary>
        /// <param name="listener">
        /// The listener instance which wants to stop receiving the events related to this <see cref="Feature"/> instance.
        /// </param>
        public virtual void Detach(IObjectListener listener)
        {
            if (listener == null)
                throw new ArgumentNullException("listener");
            listeners.Remove(listener);
        }

        /// <summary>
        /// Notifies all the listeners attached to this instance of the Feature class about any event related to Feature.
        /// </summary>
        public virtual void Notify(params object[] args)
        {
            foreach (IObjectListener listener in listeners)
                listener.Update(this, args);
        }
    }
}
