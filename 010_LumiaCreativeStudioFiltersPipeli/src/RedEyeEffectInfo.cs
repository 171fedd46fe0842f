using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Windows.Foundation;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    public class RedEyeEffectInfo
    {
        private const string ItemDelimiter = "|";
        private const string DataDelimiter = ";";
        
        private readonly List<Rect> _selectedAreas;
        public List<Rect> SelectedAreas
        {
            get
            {
                return _selectedAreas;
            }
        }
        
        public bool IsRedEyesRemoved
        {
            get
            {
                // The list is created in the constructor and never replaced, so it is never null
                // here.
                return SelectedAreas != null && SelectedAreas.Count > 0;
            }
        }

        public RedEyeEffectInfo()
        {
            _selectedAreas = new List<Rect>();
        }

        public RedEyeEffectInfo(string areas) : this()
        {
            ConvertToList(areas);
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            foreach (Rect selectedArea in _selectedAreas)
            {
                double x = selectedArea.X;
                double y = selectedArea.Y;
                double width = selectedArea.Width;
                double height = selectedArea.Height;
                
                // Each area is written as "x;y;width;height|", including a trailing item
                // delimiter. For example, "0.1;0.2;0.075;0.075|". Numbers use the current
                // culture's format.
                result.AppendFormat("{0}{4}{1}{4}{2}{4}{3}{5}", x, y, width, height, DataDelimiter, ItemDelimiter);
            }
            return result.ToString();
        }

        public void UpdateAreas(List<Rect> newAreas)
        {
            if(newAreas == null)
                throw new ArgumentNullException("newAreas");

            SelectedAreas.Clear();
            SelectedAreas.AddRange(newAreas);
        }

        public void ConvertToList(string s)
        {
            // Null input leaves the list empty.
            if (s == null)
                return;

            // A malformed item stops parsing silently. Areas parsed before it are kept, and later
            // ones are lost.
            try
            {
                //split into array of separate items
                string[] items = s.Split(ItemDelimiter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (string item in items)
                {
                    //split into array of items
                    string[] data = item.Split(DataDelimiter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    // The parse uses the current culture, so text saved under a culture with a
                    // different decimal separator will not read back the same.
                    double x = Convert.ToDouble(data[0]);
                    double y = Convert.ToDouble(data[1]);
                    double width = Convert.ToDouble(data[2]);
                    double height = Convert.ToDouble(data[3]);
                    
                    _selectedAreas.Add(new Rect(x, y, width, height));
                }
            }
            catch (Exception)
            {
            }
        }
        
        public bool Equals(RedEyeEffectInfo other)
        {
            if (other == null)
            {
                return false;
            }

            int selfCount = SelectedAreas.Count();
            int otherEyeCount = other.SelectedAreas.Count();
            if (selfCount != otherEyeCount)
            {
                return false;
            }
            
            // Order is ignored and Except compares as sets. With equal counts, duplicates can make
            // lists with different contents equal, such as {A, A, B} and {A, B, B}.
            return Enumerable.Any(Enumerable.Except(SelectedAreas, other.SelectedAreas)) == false;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return Equals(obj as RedEyeEffectInfo);
        }

        public override int GetHashCode()
        {
            // Only the count is hashed, because it is the only value that equal instances always
            // share.
            return SelectedAreas.Count;
        }
    }
}
