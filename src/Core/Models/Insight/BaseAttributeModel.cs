/*
 * Abstract base that gives derived models a Category and an Attributes string, both empty by
 * default.
 */
using System;

#nullable enable

namespace DraveRa.Core.Models.Insight
{
    public abstract class BaseAttributeModel
    {
        public string Category { get; set; } = String.Empty;

        public string Attributes { get; set; } = String.Empty;
    }
}
