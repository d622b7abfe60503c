/*
 * Holds the colors and Phong materials used to draw the 3D simulation, and records each one as it
 * is assigned. Every material property stores its value, then writes the material's Name to the
 * shared style environment. The key is the property's own name, and the setting goes with the CNC
 * index read from the simulation. Every color property stores its value and passes it to the
 * simulation's internal utility under the same kind of key. The background color also repaints the
 * viewport, and helper methods resolve material names, convert a material's diffuse color and list
 * the mesh material names.
 */
using HelixToolkit.Wpf.SharpDX;
using System.Collections.Generic;
using System.Windows.Media;

namespace UsSimulation
{
    /// <summary>
    /// Every setter dereferences the Simulation3D given to the constructor, so that object must be
    /// non-null before any property is assigned.
    /// </summary>
    public class UsMaterialAndColors
    {
        /// <summary>
        /// Backing fields for the color properties; until a setter runs they hold default(Color)
        /// with every channel zero, and the getters return that.
        /// </summary>
        private Color _DrawG0Color;
    
        private Color _DrawG1Color;

        private Color _DrawG2Color;

        private Color _DrawG3Color;

        private Color _DrawOffsetColor;

        private Color _CanvasBackGroundColor;

        private Color _DrawGridColor;

        private Color _DrawGridTextColor;

        private Color _DrawGridBackTextColor;

        private Color _DrawInfoLineTextColor;

        private Color _DrawInfoLineBackTextColor;

        private Color _DrawMeasureLineColor;

        private Color _DrawStartPointLineColor;

        private Color _DrawLineNumberTextColor;

        private Color _DrawLineNumberBackTextColor;

        //Materiali
        private Material _DrawPlaneMaterial;
        /// <summary>
        /// These material fields, with the one just above, stay null until assigned, so their
        /// getters can return null.
        /// </summary>
        private Material _MarkerAbsoluteOriginsMaterial;
        private Material _MarkerWorkOriginsMaterial;
        private Material _MarkerWorkOffsetMaterial;
        private Material _MarkerFileOriginsMaterial;
        private Material _MarkerHeadsOriginsMaterial;
        private Material _MarkerShowLineMaterial;
        private Material _EdgeMaterial;
        private Material _RotatePipeMaterial;
        private Material _BoxMaterial;
        private Material _BallMeasureMaterial;
        private Material _ArrowDirectionMaterial;
        /// <summary>
        /// Holds a material name, not a Material, so its setter writes the string itself rather
        /// than a Name.
        /// </summary>
        private string _MeshMaterial;

        /// <summary>
        /// Supplies the CNC index, the internal utility and the viewport that the setters write to.
        /// </summary>
        private Simulation3D MySimulation3D;

        /// <summary>
        /// Brush used by CanvasBackGroundColor in place of the marker color. It must be a
        /// SolidColorBrush, because that setter casts it to read its Color. While it is null, the
        /// marker color is painted like any other color.
        /// </summary>
        internal Brush CanvasDefaultColor = null;

        /// <summary>
        /// Lista del nomi mesh materials
        /// </summary>
        internal List<string> MeshMaterials;

        /// <summary>
        /// Only keeps the simulation; no color or material gets a value here.
        /// </summary>
        public UsMaterialAndColors(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
        }

        /// <summary>
        /// Same pattern as every material property: the field is assigned first, then value.Name is
        /// read, so value must be non-null.
        /// </summary>
        public Material MarkerShowLineMaterial
        {
            get { return _MarkerShowLineMaterial; }
            set {
                _MarkerShowLineMaterial = value;
                // GetIndexCnC is read on each assignment, so the setting is written for whatever
                // CNC index is current at that moment; the key matches the property name.
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("MarkerShowLineMaterial", value.Name, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public Material EdgeMaterial
        {
            get { return _EdgeMaterial; }
            set
            {
                _EdgeMaterial = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("EdgeMaterial", value.Name, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public Material RotatePipeMaterial
        {
            get { return _RotatePipeMaterial; }
            set
            {
                _RotatePipeMaterial = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("RotatePipeMaterial", value.Name, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public Material DrawPlaneMaterial
        {
            get { return _DrawPlaneMaterial; }
            set {
                _DrawPlaneMaterial = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("DrawPlaneMaterial", value.Name, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public Material MarkerAbsoluteOriginsMaterial
        {
            get { return _MarkerAbsoluteOriginsMaterial; }
            set {
                _MarkerAbsoluteOriginsMaterial = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("MarkerAbsoluteOriginsMaterial", value.Name, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public Material MarkerWorkOriginsMaterial
        {
            get { return _MarkerWorkOriginsMaterial; }
            set {
                _MarkerWorkOriginsMaterial = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("MarkerWorkOriginsMaterial", value.Name, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }
        public Material BallMeasureMaterial
        {
            get { return _BallMeasureMaterial; }
            set
            {
                _BallMeasureMaterial = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("BallMeasureMaterial", value.Name, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }
        public Material ArrowDirectionMaterial
        {
            get { return _ArrowDirectionMaterial; }
            set
            {
                _ArrowDirectionMaterial = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("ArrowDirectionMaterial", value.Name, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }
        public Material BoxMaterial
        {
            get { return _BoxMaterial; }
            set
            {
                _BoxMaterial = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("BoxMaterial", value.Name, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }
        public Material MarkerWorkOffsetMaterial
        {
            get { return _MarkerWorkOffsetMaterial; }
            set {
                _MarkerWorkOffsetMaterial = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("MarkerWorkOffsetMaterial", value.Name, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        /// <summary>
        /// Unlike the material properties, the string is passed to SetValue unchanged, so no Name
        /// is read.
        /// </summary>
        public string MeshMaterial
        {
            get { return _MeshMaterial; }
            set {
                _MeshMaterial = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("MeshMaterial", value, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public Material MarkerFileOriginsMaterial
        {
            get => _MarkerFileOriginsMaterial; set
            {
                _MarkerFileOriginsMaterial = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("MarkerFileOriginsMaterial", value.Name, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public Material MarkerHeadsOriginsMaterial
        {
            get => _MarkerHeadsOriginsMaterial; set
            {
                _MarkerHeadsOriginsMaterial = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("MarkerHeadsOriginsMaterial", value.Name, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        /// <summary>
        /// Same pattern as every color property: the color is stored, then passed to ConvertToRgb
        /// with the property name as key. No channel is checked, and alpha is passed along with the
        /// rest.
        /// </summary>
        public Color DrawG3Color
        {
            get => _DrawG3Color;
            set
            {
                _DrawG3Color = value;
                // The field is set before this call, so the getter already returns the new color
                // even if the call fails.
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawG3Color", value);
            }
        }

        public Color DrawGridColor
        {
            get => _DrawGridColor;
            set
            {
                _DrawGridColor = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawGridColor", value);
            }
        }

        public Color DrawGridTextColor
        {
            get => _DrawGridTextColor;
            set
            {
                _DrawGridTextColor = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawGridTextColor", value);
            }
        }

        public Color DrawLineNumberTextColor
        {
            get => _DrawLineNumberTextColor;
            set
            {
                _DrawLineNumberTextColor = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawLineNumberTextColor", value);
            }
        }

        public Color DrawGridBackTextColor
        {
            get => _DrawGridBackTextColor;
            set
            {
                _DrawGridBackTextColor = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawGridBackTextColor", value);
            }
        }

        public Color DrawLineNumberBackTextColor
        {
            get => _DrawLineNumberBackTextColor;
            set
            {
                _DrawLineNumberBackTextColor = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawLineNumberBackTextColor", value);
            }
        }

        public Color DrawInfoLineTextColor
        {
            get => _DrawInfoLineTextColor;
            set
            {
                _DrawInfoLineTextColor = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawInfoLineTextColor", value);
            }
        }

        public Color DrawMeasureLineColor
        {
            get => _DrawMeasureLineColor;
            set
            {
                _DrawMeasureLineColor = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawMeasureLineColor", value);
            }
        }

        public Color DrawStartPointLineColor
        {
            get => _DrawStartPointLineColor;
            set
            {
                _DrawStartPointLineColor = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawStartPointLineColor", value);
            }
        }

        public Color DrawInfoLineBackTextColor
        {
            get => _DrawInfoLineBackTextColor;
            set
            {
                _DrawInfoLineBackTextColor = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawInfoLineBackTextColor", value);
            }
        }

        public Color DrawG2Color
        {
            get => _DrawG2Color;
            set
            {
                _DrawG2Color = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawG2Color", value);
            }
        }

        public Color DrawG1Color
        {
            get => _DrawG1Color;
            set
            {
                _DrawG1Color = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawG1Color", value);
            }
        }

        public Color DrawG0Color
        {
            get => _DrawG0Color;
            set
            {
                _DrawG0Color = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawG0Color", value);
            }
        }

        /// <summary>
        /// The only color property that also changes the viewport directly.
        /// </summary>
        public Color CanvasBackGroundColor
        {
            get => _CanvasBackGroundColor;
            set
            {
                // The field keeps the assigned color even when it is replaced below, so the getter
                // returns the marker color, not the substituted one.
                _CanvasBackGroundColor = value;
                Brush _Brush;
                // The marker color R=0, G=1, B=2, with alpha not checked, selects the default
                // brush when one exists. For example, assigning FromArgb(255,0,1,2) with a white
                // SolidColorBrush as default paints the viewport white and passes white to
                // ConvertToRgb, yet the getter still returns 0,1,2.
                if (value.R == 0 && value.G == 1 && value.B == 2 && CanvasDefaultColor != null)
                {
                    _Brush = CanvasDefaultColor;
                    // Replacing value makes the viewport and ConvertToRgb see the brush's real
                    // color instead of the marker.
                    value = ((SolidColorBrush)_Brush).Color;
                }
                else
                    _Brush = new SolidColorBrush(value);
                // Background takes the brush and BackgroundColor the resolved color; after a
                // substitution that is the brush's color, not the assigned one.
                MySimulation3D.MyViewport3D.Background = _Brush;
                MySimulation3D.MyViewport3D.BackgroundColor = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("CanvasBackGroundColor", value);
            }
        }

        /// <summary>
        /// Same as the other color properties; unlike CanvasBackGroundColor it does not touch the
        /// viewport.
        /// </summary>
        public Color DrawOffsetColor
        {
            get => _DrawOffsetColor;
            set
            {
                _DrawOffsetColor = value;
                MySimulation3D.MyInternalUtility.ConvertToRgb("DrawOffsetColor", value);
            }
        }

        /// <summary>
        /// Looks the name up in PhongMaterials; any exception from the lookup is swallowed and
        /// Green is returned in its place.
        /// </summary>
        internal PhongMaterial GetMaterial(string Mat)
        {
            try
            {
                return PhongMaterials.GetMaterial(Mat);
            }
            catch
            {
                return PhongMaterials.Green;
            }
        }

        /// <summary>
        /// Scales each diffuse channel from the 0 to 1 range to a byte by multiplying by 255 and
        /// truncating. For example, 0.5 gives 127.5, which casts to 127, and 1.0 gives 255.
        /// Channels are expected to lie within 0 to 1, since the cast does not clamp.
        /// </summary>
        internal Color GetColorFromMaterial(HelixToolkit.Wpf.SharpDX.PhongMaterial Mat)
        {
            return new Color()
            {
                R = (byte)(Mat.DiffuseColor.Red * 255),
                G = (byte)(Mat.DiffuseColor.Green * 255),
                B = (byte)(Mat.DiffuseColor.Blue * 255),
                A = (byte)(Mat.DiffuseColor.Alpha * 255),

            };
        }

        /// <summary>
        /// Replaces MeshMaterials with a new list of 33 names in alphabetical order and discards
        /// any earlier list; the field stays null until this runs. The names are plain strings and
        /// are not checked against PhongMaterials here.
        /// </summary>
        internal void InitMeshMaterials()
        {
            MeshMaterials = new List<string>();
            MeshMaterials.Add("Black");
            MeshMaterials.Add("BlackPlastic");
            MeshMaterials.Add("BlanchedAlmond");
            MeshMaterials.Add("Blue");
            MeshMaterials.Add("Brass");
            MeshMaterials.Add("Bronze");
            MeshMaterials.Add("Chrome");
            MeshMaterials.Add("Copper");
            MeshMaterials.Add("Emerald");
            MeshMaterials.Add("Glass");
            MeshMaterials.Add("Gold");
            MeshMaterials.Add("Gray");
            MeshMaterials.Add("Green");
            MeshMaterials.Add("Indigo");
            MeshMaterials.Add("Jade");
            MeshMaterials.Add("LightGray");
            MeshMaterials.Add("MediumGray");
            MeshMaterials.Add("Obsidian");
            MeshMaterials.Add("Orange");
            MeshMaterials.Add("Pearl");
            MeshMaterials.Add("Pewter");
            MeshMaterials.Add("PolishedBronze");
            MeshMaterials.Add("PolishedCopper");
            MeshMaterials.Add("PolishedGold");
            MeshMaterials.Add("PolishedSilver");
            MeshMaterials.Add("PureWhite");
            MeshMaterials.Add("Red");
            MeshMaterials.Add("Ruby");
            MeshMaterials.Add("Silver");
            MeshMaterials.Add("Turquoise");
            MeshMaterials.Add("Violet");
            MeshMaterials.Add("White");
            MeshMaterials.Add("Yellow");
        }

    }
}
