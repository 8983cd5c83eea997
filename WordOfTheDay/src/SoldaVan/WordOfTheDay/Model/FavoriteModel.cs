/*
 * Serializable favorite entry holding a word and its date; a new instance starts with an empty
 * word and the current time, and instances are ordered by word.
 */
using System;
using System.Runtime.Serialization;

namespace SoldaVan.WordOfTheDay.Model
{
    [DataContract]
    public class FavoriteModel : IComparable
    {
        [DataMember]
        public string Word { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        public FavoriteModel()
        {
            Clear();
        }

        public void Clear()
        {
            Word = string.Empty;
            Date = DateTime.Now;
        }

        public int CompareTo(object obj)
        {
            // Null also fails this check, so it throws.
            if (!(obj is FavoriteModel))
            {
                throw new Exception("Argument exception: obj can't be casted to FavoriteModel.");
            }

            return string.Compare(Word, (obj as FavoriteModel).Word);
        }
    }
}
