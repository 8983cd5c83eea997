/*
 * Holds an older form of a serializable word entry, with a Date stamp. Definitions and examples
 * are each kept as one string, not as lists. The constructor calls Clear, so no field starts null.
 */
using System;

namespace SoldaVan.WordOfTheDay.Model
{
    // This model could be made generic to accept words with any number of attributes like "example1", "example2",...0 etc.

    [System.Runtime.Serialization.DataContract]
    public class WordModel_old
    {
        [System.Runtime.Serialization.DataMember]
        public DateTime Date { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String Word { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String PartOfSpeech { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String Pronunciation { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String Definitions { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String Examples { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String AudioFileURL { get; set; }      

        public WordModel_old()
        {
            Clear();
        }

        public void Clear()
        {
            // Date is set to the local time of construction or of each Clear call, so a reset
            // entry is stamped with the time it was reset.
            Date = DateTime.Now;
            Word = String.Empty;
            PartOfSpeech = String.Empty;
            Pronunciation = String.Empty;
            Definitions = String.Empty;
            Examples = String.Empty;
            AudioFileURL = String.Empty;
        }
    }
}
