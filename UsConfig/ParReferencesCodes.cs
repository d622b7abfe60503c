/*
 * Holds machine-parameter records for grids and binding: a ParMaster groups ParMac entries, and
 * each entry carries its address, limits, description and a list of EnumCs description/value
 * pairs. Each ParMac keeps the UsParMac passed at construction and uses its _TypeEnum array to
 * convert ParTransform between display text and a stored index.
 */
using System;
using System.Collections.Generic;

namespace UsConfig
{
    public class ParMaster
    {
        public List<ParMac> ParMac { get; set; }
    }

    public class ParMac
    {
        private string _ParTransform;
        private UsParMac MyParMac;
        /// <summary>
        /// Starts with an empty ParEnums list so entries can be added without a null check.
        /// </summary>
        public ParMac(UsParMac _MyParMac)
        {
            MyParMac = _MyParMac;
            ParEnums = new List<EnumCs>();
        }


        /// <summary>
        /// Returns the stored index text as it is, without the _TypeEnum lookup done by
        /// ParTransform.
        /// </summary>
        public string GetValueTransoform()
        {
            return _ParTransform;

        }


        public string ParTransform
        {
            get
            {
                // The stored text must parse as a valid index into _TypeEnum; otherwise int.Parse
                // or the array access throws.
                return MyParMac._TypeEnum[int.Parse(_ParTransform)];
            }

            set
            {
                // Example: with _TypeEnum {"None","Scale"}, setting "Scale" stores "1", and the
                // getter returns "Scale" again.
                for (int k = 0; k < MyParMac._TypeEnum.Length; k++)
                {
                 if (value == MyParMac._TypeEnum[k])
                 {
                     value = k.ToString();
                     break;
                 }
                }
                // Text not found in _TypeEnum is stored unchanged, so an index given as digits,
                // such as "1", is also accepted.
                _ParTransform = value;
            }
        }

        /// <summary>
        /// Exposes the object itself, so a column binding can reach the whole entry.
        /// </summary>
        public ParMac Index { get { return this; } }
        public string ParAddrCnc { get; set; }
        public string ParGroup { get; set; }
        public string ParDescription { get; set; }
        public string ParValue { get; set; }
        public string ParName {get;set;}
     
        public string ParMinValue { get; set; }
        public string ParMaxValue { get; set; }
        public string ParPasswordLevel { get; set; }
        public string ParAxisIndex { get; set; }
        public string ParFamily { get; set; }
        public string IsEnum { get; set; }
        public List<EnumCs> ParEnums { get; set; }
       
    }

    public class EnumCs
    {
        public EnumCs(string _Descr, string _Val)
        {
            EnumDescr = _Descr;
            EnumValue = _Val;
        }

        public string EnumDescr { get; set; }
        public string EnumValue { get; set; }
    }
}
