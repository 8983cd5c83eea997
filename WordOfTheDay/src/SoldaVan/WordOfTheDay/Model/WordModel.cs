/*
 * Holds one serializable word entry, with its definitions and examples kept as separate list
 * items. The constructor calls Clear, so every string starts empty and both lists start empty
 * rather than null.
 */
using System;
using System.Collections.Generic;

namespace SoldaVan.WordOfTheDay.Model
{
    [System.Runtime.Serialization.DataContract]
    public class WordModel
    {
        [System.Runtime.Serialization.DataMember]
        public String Word { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String PartOfSpeech { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String Pronunciation { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<String> Definitions { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<String> Examples { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String AudioFileURL { get; set; }      

        public WordModel()
        {
            Clear();
        }

        /// <summary>
        /// New lists are assigned here rather than emptied in place. Lists that callers took
        /// earlier keep their old items.
        /// </summary>
        public void Clear()
        {
            Word = String.Empty;
            PartOfSpeech = String.Empty;
            Pronunciation = String.Empty;
            Definitions = new List<string>();
            Examples = new List<string>();
            AudioFileURL = String.Empty;
        }
    }
}
