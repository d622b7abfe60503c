/*
 * Plain mutable holder for a master value, its slave list and values, a state flag and a start
 * value.
 */
using System;
using System.Collections.Generic;

namespace GalmeNex
{
    public class UsMasterSlave
    {
        public int Master = 0;
        public List<int> Slaves = null;
        public int[] SlavesValue;
        public Boolean State = false;
        public int StartMaster = 0;

        public UsMasterSlave()
        {
        }

    }
}
