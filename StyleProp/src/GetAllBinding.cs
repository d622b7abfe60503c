using System;
using System.Collections.Generic;
using System.Windows;

namespace StyleProp
{
    /// <summary>
    /// Percorre l'albero logico da Root e mette nella lista ogni elemento marcato in XAML con
    /// Tag="Us...Style": il Tag e' il nome della proprieta' del CmdObj a cui legare lo Style.
    /// </summary>
    public class GetAllBinding
    {
        public GetAllBinding(DependencyObject Root, List<AutomaticSetBinding> MyList)
        {
            AddBinding(Root, MyList);
        }

        private void AddBinding(DependencyObject Obj, List<AutomaticSetBinding> MyList)
        {
            FrameworkElement _Element = Obj as FrameworkElement;
            if (_Element != null)
            {
                string _Tag = _Element.Tag as string;
                if (_Tag != null && _Tag.StartsWith("Us") && _Tag.EndsWith("Style"))
                    MyList.Add(new AutomaticSetBinding(_Element, _Tag));
            }
            foreach (object _Child in LogicalTreeHelper.GetChildren(Obj))
            {
                DependencyObject _ChildObj = _Child as DependencyObject;
                if (_ChildObj != null) AddBinding(_ChildObj, MyList);
            }
        }
    }
}
