namespace Torsavex.Licensing
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents extra information to be associated with a <see cref="License"/> instance.
    /// </summary>
    public class Field : IObservableObject
    {
        #region private members fields

        private string id;
        private string name;
        private string value;
        private List<IObjectListener> listeners = new List<IObjectListener>();
        #endregion

        #region Constructors

        /// <summary>
        /// Prevents a default instance of the <see cref="Field"/> class from being created.
        /// </summary>
        protected Field()
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="Field"/> class.
        ///</summary>
        ///<param name="name">User-defined name of the License field.</param>
        ///<param name="value">Value of the License field.</param>
        ///<exception cref="ArgumentNullException">
        /// <paramref name="name"/> or <paramref name="value"/> is <see langword="null"/>.</exception>
        public Field(string name, string value) : this()
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (value == null)
                throw new ArgumentNullException("value");
            this.name = name;
            this.value = value;
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="Field"/> class.
        ///</summary>
        ///<param name="name">User-defined name of the License field.</param>
        ///<exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.</exception>
        public Field(string name) : this()
        {
            if (name == null)
                throw new ArgumentNullException("name");
            this.name = name;
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="Field"/> class.
        ///</summary>
        ///<param name="other">The field from which this instance is copied.</param>
        ///<exception cref="ArgumentNullException">
        /// <paramref name="other"/> is <see langword="null"/>.</exception>
        public Field(Field other)
        {
            if (other == null)
                throw new ArgumentNullException("other");
            this.id = other.id;
            this.name = other.name;
            this.value = other.value;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the id of the license field in license storage.
        /// </summary>
        /// <value>The unique ID.</value>
        public virtual string Id
        {
            get {
                Notify(name, "Id");
                return this.id;
            }
            set { this.id = value; }
        }

        /// <summary>
        /// Gets or sets the name of the field.
        /// </summary>
        /// <value>The name.</value>
        public virtual string Name
        {
            get {
                Notify(name, "Name");
                return this.name;
            }
            set { this.name = value; }
        }

        /// <summary>
        /// Gets or sets the associated value of the field.
        /// </summary>
        /// <value>The value.</value>
        public virtual string Value
        {
            get {
                Notify(name, "Value");
                return this.value;
            }
            set { this.value = value; }
        }

        #endregion

        /// <summary>
        /// Gets the listeners collection associated with this instance of the Field class.
        /// </summary>
        public virtual IEnumerable<IObjectListener> Listeners
        {
            get { return listeners; }
        }

        /// <summary>
        /// Attaches the specified listener instance to this <see cref="Field" /> instance.
        /// </summary>
        /// <param name="listener">
        /// The listener instance which wants to be notified about the events related to this <see cref="Field"/> instance.
        /// </param>
        public virtual void Attach(IObjectListener listener)
        {
            if (listener == null)
                throw new ArgumentNullException("listener");
            listeners.Add(listener);
        }

        /// <summary>
        /// Detaches the specified listener instance from this <see cref="Field"/> instance.
        /// </summary>
        /// <param name="listener">
        /// The listener instance which wants to stop receiving the events related to this <see cref="Field"/> instance.
        /// </param>
        public virtual void Detach(IObjectListener listener)
        {
            if (listener == null)
                throw new ArgumentNullException("listener");
            listeners.Remove(listener);
        }

        /// <summary>
        /// Notifies all the listeners attached to this instance of the Field class about any event related to Field.
        /// </summary>
        public virtual void Notify(params object[] args)
        {
            foreach (IObjectListener listener in listeners)
                listener.Update(this, args);
        }
    }
}
