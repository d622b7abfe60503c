/*
 * Event data that carries one integer, set at construction and read through Value.
 */
using System;

namespace GalmeNex
{
    /// <summary>
    /// Generic Args class
    /// </summary>
    public class GenArgs : EventArgs
    {
        int value;

        public GenArgs(int value)
        {
            this.value = value;
        }

        public int Value
        {
            get { return value; }
        }
    }
}
