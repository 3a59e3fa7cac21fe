using System.Collections;
using System.Collections.Generic;

namespace Mirorio
{
    /// <summary>
    /// Enumerates the entries of an array that are not null.
    /// </summary>
    /// <typeparam name="T">The type of the entries.</typeparam>
    internal class GenericEnumerator<T> : IEnumerator<T> where T : class
    {
        #region properties
        /// <summary>
        /// The array enumerated.
        /// </summary>
        private T[] array;

        /// <summary>
        /// The index of the current entry.
        /// </summary>
        private int position = -1;
        #endregion

        #region constructors
        /// <summary>
        /// Creates an enumerator over the array's entries that are not null.
        /// </summary>
        /// <param name="array">The array to enumerate.</param>
        internal GenericEnumerator(T[] array)
        {
            this.array = array;
        }
        #endregion

        #region public code
        /// <summary>
        /// Moves to the next entry that is not null.
        /// </summary>
        /// <returns>False when there is none left.</returns>
        public bool MoveNext()
        {
            do
                position++;
            while (position < array.Length && array[position] == null);

            return position < array.Length;
        }

        /// <summary>
        /// Starts over.
        /// </summary>
        public void Reset()
        {
            position = -1;
        }

        /// <summary>
        /// The current entry.
        /// </summary>
        public T Current
        {
            get { return array[position]; }
        }

        /// <summary>
        /// The current entry.
        /// </summary>
        object IEnumerator.Current
        {
            get { return array[position]; }
        }

        /// <summary>
        /// Holds nothing to dispose.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
