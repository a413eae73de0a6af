/*
 * Keeps elements keyed by Id in three dictionaries that must stay in step: Id to element, name to
 * the set of Ids bearing it, and an insertion counter to Id. Add writes all three, Remove and
 * Clear delete from all three, and UpdateChangeOfName re-files an Id under its element's new name.
 * Lookups by name also try Model.ReturnAlternativeElementName of the given name. ToArray, ToList,
 * Copy and enumeration follow dictionary order, while ToOrderedList and LastElement follow the
 * insertion counter.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Grasshopper.Kernel.Data;
using Rhino.Runtime;

namespace Libra.Core
{
    public class Storage<E> : IEnumerable where E : Element
    {
        private readonly Dictionary<int, E> storage;
        private readonly Dictionary<string, HashSet<int>> map;
        /// <summary>
        /// Maps an insertion position to an element Id. Positions left by removals are not reused,
        /// so the keys can have gaps.
        /// </summary>
        private readonly Dictionary<int, int> sequence;

        /// <summary>
        /// Only Add advances it, and Clear does not reset it, so positions keep rising for the life
        /// of the storage.
        /// </summary>
        private int last_position = 0;

        // Constructor
        public Storage()
        {
            storage = new Dictionary<int, E>();
            map = new Dictionary<string, HashSet<int>>();
            sequence = new Dictionary<int, int>();
        }

        public Storage(int capacity)
        {
            storage = new Dictionary<int, E>(capacity);
            map = new Dictionary<string, HashSet<int>>(capacity);
            sequence = new Dictionary<int, int>(capacity);
        }

        // Methods
        public bool Contains(int elementId)
        {
            return storage.Keys.Contains(elementId);
        }

        public bool Contains(E obj)
        {
            return Contains(obj.Id);
        }

        public bool Contains(string elementName)
        {
            return map.Keys.Contains(elementName) || map.Keys.Contains(Model.ReturnAlternativeElementName(elementName));
        }

        /// <summary>
        /// An element whose Id is already present is not stored; the argument itself is returned
        /// with success false. Otherwise the element is filed by Id, by name (joining any Ids
        /// already under that name) and at the next insertion position.
        /// </summary>
        public E Add(E obj, out bool success)
        {

            // add an object to data!

            success = false;

            if (Contains(obj))
                return obj;

            storage[obj.Id] = obj;

            if (map.Keys.Contains(obj.Name))
                map[obj.Name].Add(obj.Id);

            else
                map.Add(obj.Name, new HashSet<int> { obj.Id });

            sequence[last_position++] = obj.Id;

            success = true;

            return obj;
        }

        public E Add(E obj)
        {
            return Add(obj, out _);
        }


        /// <summary>
        /// successful_additions counts only new Ids, so adding [A, B, A] to an empty storage stores
        /// two elements and reports 2.
        /// </summary>
        public void AddRange(IEnumerable<E> to_add, out int successful_additions)
        {
            successful_additions = 0;
            foreach(E el in to_add)
            {
                this.Add(el, out bool success);
                if (success)
                    successful_additions++;
            }
        }

        public void AddRange(IEnumerable<E> to_add)
        {
            AddRange(to_add,out _);
        }

        /// <summary>
        /// Reads other in insertion order, so its ordering carries over to the elements added here.
        /// </summary>
        public void AddRange(Storage<E> other)
        {
            AddRange(other.ToOrderedList());
        }

        public void Clear()
        {
            storage.Clear();
            map.Clear();
            sequence.Clear();
        }

        /// <summary>
        /// Success needs the Id to be found in storage, in the name map and in the sequence. A name
        /// key is dropped entirely when its set holds only this Id, and the sequence entry is
        /// located by scanning its values for the Id.
        /// </summary>
        public bool Remove(E obj)
        {
            bool successful_removal = storage.Remove(obj.Id);

            if (map.Keys.Contains(obj.Name))
            {
                if (map[obj.Name].Count == 1)
                    successful_removal = successful_removal && map.Remove(obj.Name);

                else
                    successful_removal = successful_removal && map[obj.Name].Remove(obj.Id);
            }

            int value_key=sequence.FirstOrDefault(x => x.Value == obj.Id).Key;
            successful_removal = successful_removal && sequence.Remove(value_key);

            return successful_removal;
        }


        public bool Remove(int elementId)
        {
            E obj_to_remove = GetById(elementId, out bool found);

            if (found)
                return Remove(obj_to_remove);

            else
                return false;
        }


        /// <summary>
        /// An unknown Id yields default(E).
        /// </summary>
        public E this[int elementId] => GetById(elementId);


        /// <summary>
        /// Returns a new storage of every element filed under the name, or under its alternative
        /// form if the name itself has no entry. No match yields an empty storage rather than null.
        /// </summary>
        public Storage<E> GetByName(string elementName, out bool found)
        {

            found = map.TryGetValue(elementName, out HashSet<int> ids);

            if (!found)
            {
                found = map.TryGetValue(Model.ReturnAlternativeElementName(elementName), out ids);
            }

            if (found)
            {
                Storage<E> output = new Storage<E>(ids.Count);

                foreach (int id in ids)
                    output.Add(storage[id]);


                return output;
            }
            else
                return new Storage<E>();
        }

        public Storage<E> GetByName(string elementName)
        {
            return this.GetByName(elementName, out _);
        }

        public E GetById(int elementId, out bool found)
        {
            found = storage.TryGetValue(elementId, out E value);

            if (found)
                return value;

            else
                return default(E);
        }

        public E GetById(int elementId)
        {
            return this.GetById(elementId, out _);
        }


        /// <summary>
        /// Takes the highest insertion position, which is the most recently added element still
        /// present. On an empty storage, Max has no keys and throws.
        /// </summary>
        public E LastElement
        {
            get { return storage[sequence[sequence.Keys.Max()]]; }
        }

        public Storage<E> Select(List<int> elementIds)
        {
            Storage<E> result = new Storage<E>();
            // An unknown Id is skipped.
            foreach (int id in elementIds)
            {
                E element = this.GetById(id, out bool found);
                if (found) result.Add(element);
            }

            return result;
        }

        /// <summary>
        /// The copy holds the same element objects, re-added in dictionary order, so its insertion
        /// order follows that order rather than this storage's positions.
        /// </summary>
        public Storage<E> Copy()
        {
            Storage<E> copy= new Storage<E>();

            foreach (E element in this.storage.Values)
                copy.Add(element);

            return copy;
        }


        public E[] ToArray()
        {
            return storage.Values.ToArray();
        }

        public List<E> ToList()
        {
            return storage.Values.ToList();
        }

        /// <summary>
        /// Sorting the sequence keys restores insertion order. After adding A, B, C and removing B,
        /// keys 0 and 2 remain and the list is [A, C].
        /// </summary>
        public List<E> ToOrderedList()
        {
            List<E> output = new List<E>();

            List<int> sequence_keys = sequence.Keys.ToList();
            sequence_keys.Sort();

            foreach (int key in sequence_keys)
                output.Add(this.storage[sequence[key]]);
            
            return output;
        }

        public List<int> Ids()
        {
            return storage.Keys.ToList();
        }

        public List<string> Names()
        {
            return map.Keys.ToList();
        }
         
        public IEnumerator GetEnumerator()
        {
            //Needed to call foreach (Element e in element_storage 
            //The alternative would be to expose the storage Property (not sure that's needed though)

            return this.storage.Values.GetEnumerator();
        }

        public IEqualityComparer<int> Comparer
        {
            get { return this.storage.Comparer; }
        }

        public int Count
        {
            get { return this.storage.Count; }
        }


        /// <summary>
        /// Must run after the element's Name has changed. The old name is found by scanning the map
        /// for the Id, and the Id leaves that name's set, with the whole key removed if it was the
        /// last one. The Id then joins the set of the new name.
        /// </summary>
        internal void UpdateChangeOfName(E obj_with_new_name)
        {
             if (!this.storage.Keys.Contains(obj_with_new_name.Id)) return;

            string old_name="";

            foreach (var entry in map)
            {
                if (entry.Value.Contains(obj_with_new_name.Id))
                {
                    old_name = entry.Key;
                    break;
                }
            }

            if (this.GetByName(old_name).Count == 1)
                map.Remove(old_name);               //Last instance of this name, deleting the whole key
            else
                map[old_name].Remove(obj_with_new_name.Id);     //If there is still another node with the same name, 

            if (map.Keys.Contains(obj_with_new_name.Name))
                map[obj_with_new_name.Name].Add(obj_with_new_name.Id);
            else
                map.Add(obj_with_new_name.Name, new HashSet<int> { obj_with_new_name.Id });

        }

        public string[] ToStrings()
        {
            //This is used to easily debug in Grasshopper..


            string[] output = new string[this.Count];

            int i = 0;

            foreach (E element in this.storage.Values)
            {

                output[i] = element.ToString();
                i++;
            }

            return output;

        }

        public override string ToString()
        {

            string[] descriptions = ToStrings();

            string n = "";

            foreach (string s in descriptions)
            {
                n += Environment.NewLine + s;
            }

            return "Storage of " + typeof(E).Name + "s:" + n;
        }

        /// <summary>
        /// Lists each name in quotes followed by StringRoutines.MULTIPLICATION and the count of Ids
        /// under it, comma separated. For example, two elements named a and one named b give 'a'
        /// with 2 and 'b' with 1. TrimEnd strips the final comma, and a storage with no names
        /// reports empty.
        /// </summary>
        public string ToSummaryString()
        {
            string nl = "";

            foreach (var entry in map)
            {
                nl += "'" + entry.Key + "'";

                if (entry.Value.Count>0) nl += "(" + StringRoutines.MULTIPLICATION + entry.Value.Count + ")";

                nl += ",";
            }




            nl = string.IsNullOrEmpty(nl) ? "empty" : nl.TrimEnd(nl[nl.Length-1]);

            return nl;
        }


    }
}
