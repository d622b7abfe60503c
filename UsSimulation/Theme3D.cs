/*
 * Holds a caption with a color parsed from a comma-separated red, green, blue string, using gray
 * when the string cannot be read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data.SqlClient;
using StyleProp;

namespace UsSimulation
{
    public class ColorM
    {
        public string Caption { get; set; }
        public Color DefColor { get; set; }

        public ColorM(string _Caption, string _DefColor)
        {
            Caption = _Caption;
            string[] Values = _DefColor.Split(',');
            try
            {
                // "200,100,50" gives Color.FromRgb(200,100,50); fewer than three parts or a number
                // outside 0 to 255 gives gray.
                byte Red = Byte.Parse(Values[0]);
                byte Green = Byte.Parse(Values[1]);
                byte Blue = Byte.Parse(Values[2]);
                DefColor = Color.FromRgb(Red, Green, Blue);
            }
            catch
            {
                DefColor = Colors.Gray;
            }
        }

    }
}
