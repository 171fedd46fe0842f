// Stand-in for the metadata library's point of interest: a titled region of a picture with named details.
using System.Collections.Generic;

namespace MetaDataLibrary
{
    /// <summary>
    /// A region of interest in 0..1 coordinates of the picture: X and Y its centre, W and H its size,
    /// with an optional title and string details by key (e.g. "RotationRad").
    /// </summary>
    public class PointOfInterest
    {
        private readonly Dictionary<string, string> m_details = new Dictionary<string, string>();

        public string Title { get; private set; }
        public double X { get; private set; }
        public double Y { get; private set; }
        public double W { get; private set; }
        public double H { get; private set; }

        /// <summary>The details set, each a key with its value.</summary>
        public IEnumerable<KeyValuePair<string, string>> Details { get { return m_details; } }

        public PointOfInterest(string title, double x, double y, double w, double h)
        {
            this.Title = title;
            this.X = x;
            this.Y = y;
            this.W = w;
            this.H = h;
        }

        /// <summary>Sets a detail, replacing the value of a key set before.</summary>
        public void SetDetail(string key, string value)
        {
            m_details[key] = value;
        }

        /// <summary>The value set for the key, or null when it has none.</summary>
        public string GetDetail(string key)
        {
            string value;
            return m_details.TryGetValue(key, out value) ? value : null;
        }
    }
}
