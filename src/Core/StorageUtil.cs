using Grasshopper.Kernel.Data;
using Libra.GH_Integration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
    public static class StorageUtil
    {

        /// <summary>
        /// Builds a Storage in enumeration order; duplicate Ids after the first are silently
        /// skipped.
        /// </summary>
        public static Storage<E> ToStorage<E>(this IEnumerable<E> source) where E : Element
        {
            Storage<E> result = new Storage<E>();

            foreach (E element in source)
            {
                result.Add(element);
            }

            return result;
        }

        /// <summary>
        /// Upcasts each element into a Storage of the parent type. Names and Ids are kept, but
        /// insertion order is not.
        /// </summary>
        public static Storage<PARENT> Convert<CHILD, PARENT>(this Storage<CHILD> storage) where CHILD : PARENT where PARENT : Element
        {
            Storage<PARENT> new_storage = new Storage<PARENT>();

            foreach (CHILD element in storage.ToList())
                new_storage.Add(element);

            return new_storage;
        }

        /// <summary>
        /// Downcasts each element; an element that is not a CHILD throws InvalidCastException.
        /// </summary>
        public static Storage<CHILD> Convert<CHILD, PARENT>(this Storage<PARENT> storage)
            where CHILD : PARENT
            where PARENT : Element
        {
            Storage<CHILD> new_storage = new Storage<CHILD>();

            foreach (PARENT element in storage.ToList())
                new_storage.Add((CHILD)element);

            // cast-while-adding loop: quick solution it's not efficient
            // but works with interfaces too (e.g. IstringableElement)
            return new_storage;
        }

        /// <summary>
        /// Orders the edges of a cycle and returns the cycle's nodes in traversal order, keeping
        /// that order as the storage's insertion order.
        /// </summary>
        public static Storage<N> SortCycle<E, N>(this Storage<E> storage) where E : Element, IEdge<N> where N : Element, IPositionableVertex
        {
            GraphDrawer.SortCycle(storage.ToList(), out List<N> sorted_nodes);

            return sorted_nodes.ToStorage();
        }

        /// <summary>
        /// Sorts a list of elements by Id
        /// </summary>
        /// <typeparam name="E">A type that inherits from element</typeparam>
        /// <param name="list">The list containing the elements</param>
        /// <returns> A list with the sorted elements</returns>
        public static List<E> SortById<E>(this List<E> list) where E : Element
        {
            return list.OrderBy(e => e.Id).ToList();
        }

        /// <summary>
        /// Returns a list with all the Ids of the input elements
        /// </summary>
        /// <typeparam name="E"></typeparam>
        /// <param name="elements"></param>
        /// <returns></returns>
        public static List<int> Ids<E>(this IEnumerable<E> elements) where E : Element
        {

            return elements.Select(e => e.Id).ToList();
        }

        /// <summary>
        /// Returns a list with all the Names of the input elements
        /// </summary>
        /// <typeparam name="E"></typeparam>
        /// <param name="elements"></param>
        /// <returns></returns>
        public static List<string> Names<E>(this IEnumerable<E> elements) where E : Element
        {

            return elements.Select(e => e.Name).ToList();
        }
        /// <summary>
        /// Implementation of List.Find() to return extensions passing by Node.Id
        /// </summary>
        /// <typeparam name="E"></typeparam>
        /// <param name="list"></param>
        /// <param name="element_id"></param>
        /// <returns></returns>
        public static E GetFirst<E>(this List<E> list, int element_id) where E : Element
        {
            return list.Find(e => e.Id == element_id);
        }

        public static List<E> GetAll<E>(this List<E> list, int element_id) where E : Element
        {
            return list.FindAll(e => e.Id == element_id);
        }

        /// <summary>
        /// Removes only the first match by Id; it does nothing when there is no match.
        /// </summary>
        public static void RemoveFirst<E>(this List<E> list, int element_id) where E : Element
        {
            E target = list.Find(e => e.Id == element_id);
            if (target != null) list.Remove(target);
        }

        public static void RemoveAll<E>(this List<E> list, int element_id) where E : Element
        {
            List<E> to_remove = list.FindAll(e => e.Id == element_id);
            // FindAll never returns null, so the removal always runs, even for an empty list.
            if (to_remove != null) CollectionRoutines.Remove(list, to_remove);
        }
    }
}
