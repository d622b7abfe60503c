using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace StyleProp
{
    /// <summary>
    /// Percorre l'albero logico da Root e mette nella lista ogni elemento marcato in XAML con
    /// Tag="Us...Style": il Tag e' il nome della proprieta' del CmdObj a cui legare lo Style.
    /// Un elemento senza quel Tag ma con lo Style legato in XAML (Style="{Binding UsGridStyle}") entra col path del binding.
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
                Binding _Style = BindingOperations.GetBinding(_Element, FrameworkElement.StyleProperty);
                if (_Tag != null && _Tag.StartsWith("Us") && _Tag.EndsWith("Style"))
                    MyList.Add(new AutomaticSetBinding(_Element, _Tag));
                else if (_Style != null && _Style.Path != null)
                    MyList.Add(new AutomaticSetBinding(_Element, _Style.Path.Path));
            }
            foreach (object _Child in LogicalTreeHelper.GetChildren(Obj))
            {
                DependencyObject _ChildObj = _Child as DependencyObject;
                if (_ChildObj != null) AddBinding(_ChildObj, MyList);
            }
        }
    }
}
