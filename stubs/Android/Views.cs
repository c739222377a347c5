// Stand-in for Mono.Android's Android.Views, Android.Widget and Android.Graphics: the views the app builds or
// inflates from its layouts, kept as a tree the device screen can read (texts, ids, tags) and press
// (PerformClick). Nothing is drawn, so sizes, colours, fonts and padding are accepted and not kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags { Right = 5, CenterVertical = 16 }

    public enum TextAlignment { Center = 4 }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public class View
    {
        static int lastId;

        public View(Context context) => Context = context;

        public Context Context { get; }

        /// <summary>-1 (no id) unless set from a layout or by a RadioGroup.</summary>
        public int Id { get; set; } = -1;

        public object Tag { get; set; }

        public ViewGroup Parent { get; internal set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public event EventHandler Click;

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public virtual View FindViewById(int id) => Id == id ? this : null;

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>
        /// Ids count up from 1 in this stub and never wrap, unlike Android, which starts over at 1
        /// past 0x00FFFFFF.
        /// </summary>
        public static int GenerateViewId() => Interlocked.Increment(ref lastId);

        public void SetPadding(int left, int top, int right, int bottom) { }

        public void SetBackgroundColor(Color color) { }

        public void SetBackgroundResource(int resid) { }

        public void SetMinimumWidth(int minWidth) { }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => children.Count;

        public virtual void AddView(View child)
        {
            // A child that already has a parent is added again in this stub and its Parent moved,
            // where Android throws IllegalStateException.
            child.Parent = this;
            children.Add(child);
        }

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public int IndexOfChild(View child) => children.IndexOf(child);

        public override View FindViewById(int id) => base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        protected virtual void OnLayout(bool changed, int l, int t, int r, int b) { }

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }

            public int Height { get; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public int LeftMargin;
            public int RightMargin;
        }
    }

    /// <summary>Builds the view tree of one of the app's layouts (Resources/layout, embedded in the app).</summary>
    public class LayoutInflater
    {
        readonly Context context;

        LayoutInflater(Context context) => this.context = context;

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root)
        {
            var view = Create(AppResources.Layout(resource).Root);
            root?.AddView(view);
            return root ?? view;
        }

        View Create(XElement element)
        {
            var name = element.Name.LocalName;
            var type = name.Contains(".")
                ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null)
                : new[] { "Android.Widget.", "Android.Webkit.", "Android.Views." }.Select(n => typeof(View).Assembly.GetType(n + name)).First(t => t != null);
            var view = (View)Activator.CreateInstance(type, context);
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var id = (string)element.Attribute(android + "id");
            if (id != null)
                view.Id = AppResources.Id(id.Substring(id.IndexOf('/') + 1));
            // The android:text attribute is taken as written, so a reference such as @string/name
            // stays that literal text in this stub, where Android resolves it from resources.
            if (view is Widget.TextView text)
                text.Text = (string)element.Attribute(android + "text");
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child));
            return view;
        }
    }
}

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }

        public string Hint { get; set; }

        public InputTypes InputType { get; set; }

        public ITransformationMethod TransformationMethod { get; set; }

        public Typeface Typeface { get; set; }

        public GravityFlags Gravity { get; set; }

        public void SetTextColor(Color color) { }

        /// <summary>
        /// The style is dropped in this stub and only the typeface kept, so Bold leaves no trace,
        /// unlike Android, which applies it.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;

        public void SetTextSize(ComplexUnitType unit, float size) { }

        public void SetMaxLines(int maxLines) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class RadioButton : Button
    {
        bool isChecked;

        public RadioButton(Context context) : base(context) { }

        /// <summary>Checking a button in a RadioGroup unchecks the others and tells the group.</summary>
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                if (value && Parent is RadioGroup group)
                    group.OnChecked(this);
            }
        }

        public override bool PerformClick()
        {
            Checked = true;
            return base.PerformClick();
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public Orientation Orientation { get; set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>A radio button without an id gets a generated one, as on Android.</summary>
        public override void AddView(View child)
        {
            if (child.Id == -1 && child is RadioButton)
                child.Id = GenerateViewId();
            base.AddView(child);
        }

        public void Check(int id)
        {
            // Check(-1) does nothing in this stub, whereas Android clears the selection; the
            // group's own default id of -1 matches first and is no RadioButton.
            if (FindViewById(id) is RadioButton button)
                button.Checked = true;
        }

        internal void OnChecked(RadioButton button)
        {
            for (var i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is RadioButton other && other != button)
                    other.Checked = false;
            CheckedRadioButtonId = button.Id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) => CheckedId = checkedId;

            public int CheckedId { get; }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public void SetScaleType(ScaleType scaleType) { }

        public void SetMaxWidth(int maxWidth) { }

        public sealed class ScaleType
        {
            ScaleType() { }

            public static ScaleType Center { get; } = new ScaleType();
        }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }

        public Color CacheColorHint { get; set; }

        public void SetSelector(int resID) { }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb) => this.argb = argb;

        public static Color White => new Color(-1);

        public static Color Transparent => new Color(0);

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(alpha << 24 | red << 16 | green << 8 | blue);

        /// <summary>"#rrggbb" or "#aarrggbb".</summary>
        public static Color ParseColor(string colorString)
        {
            // Only hex forms are read in this stub; a colour name such as "red", which Android
            // accepts, throws FormatException here.
            var value = Convert.ToUInt32(colorString.TrimStart('#'), 16);
            return new Color((int)(colorString.Length == 7 ? value | 0xff000000 : value));
        }

        public static implicit operator int(Color color) => color.argb;
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1 }

    /// <summary>A font file from the app's assets, named by its path.</summary>
    public class Typeface
    {
        Typeface(string path) => Path = path;

        public string Path { get; }

        /// <summary>
        /// The asset is not opened in this stub, so a missing font file goes unnoticed, where
        /// Android throws.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(path);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) => Color = color;

        public Color Color { get; }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's resources: ids from its generated Resource class (named by [assembly: ResourceDesigner]),
    /// layouts and values from the Resources files embedded in the same assembly.</summary>
    static class AppResources
    {
        static readonly Lazy<(System.Reflection.Assembly assembly, Type designer)> app = new Lazy<(System.Reflection.Assembly, Type)>(() =>
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Android.Runtime.ResourceDesignerAttribute designer in assembly.GetCustomAttributes(typeof(Android.Runtime.ResourceDesignerAttribute), false))
                    if (designer.IsApplication)
                        return (assembly, assembly.GetType(designer.FullName));
            throw new InvalidOperationException("no application resources");
        });

        /// <summary>The name of a resource of the kind ("Layout", "Id", "Color", ...) from its id.</summary>
        static string Name(string kind, int id) =>
            app.Value.designer.GetNestedType(kind).GetFields().First(f => (int)f.GetValue(null) == id).Name;

        public static int Id(string name) => (int)app.Value.designer.GetNestedType("Id").GetField(name).GetValue(null);

        static XDocument Load(string file)
        {
            using (var stream = app.Value.assembly.GetManifestResourceStream(file))
                return XDocument.Load(stream);
        }

        public static XDocument Layout(int id) => Load("layout/" + Name("Layout", id) + ".xml");

        public static Color Color(int id)
        {
            var name = Name("Color", id);
            return Graphics.Color.ParseColor(Load("values/colors.xml").Root.Elements("color").First(c => (string)c.Attribute("name") == name).Value);
        }
    }
}
