/*
 * Container exposing a public ParametriMacchina list that starts out null.
 */
using System.Collections.Generic;


namespace GalmeNex.Gest {
    public class TabsParameters {
        public List<ParametriMacchina> ParMac = null;
        
        public TabsParameters() {
        }

    }

    
}
