/*
 * Shapes for a ULB list and its children. ULBChildResponse splits ChildULBListModel rows into
 * division and zone lists, and ULBListModel carries a separate count for each kind.
 */
using System;
using System.Collections.Generic;

namespace LMSBankApi.Models
{
    public class ULBListModel
    {
        public string Id { get; set; }
        /// <summary>
        /// hasChild and HasChild are two distinct properties that differ only in case; setting one
        /// leaves the other unchanged.
        /// </summary>
        public string hasChild { get; set; }
        public string UlbName { get; set; }
        public string HasChild { get; set; }
        public int DivisionChildrenCount { get; set; }
        public int ZoneChildrenCount { get; set; }
    }

    public class ChildULBListModel
    {
        public int Id { get; set; }
        public string ULBID { get; set; }
        public string ChildUlbName { get; set; }
        public string Type { get; set; }
    }

    public class ULBChildResponse
    {
        public List<ChildULBListModel> DivisionChildren { get; set; }
        public List<ChildULBListModel> ZoneChildren { get; set; }
    }
}
