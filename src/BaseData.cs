/*
 * Base types for server data. BaseData prints any subclass as its type name plus its JSON, and
 * BaseDataList adds a paged result list with limit, skip and count metadata.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class BaseData {
    public BaseData() { }

    public override string ToString() {
        return GetType().Name + ": " + JsonConvert.SerializeObject(this);
    }
}

/// <summary>
/// TClass is the concrete subclass itself, which lets CreateEmpty return the derived type with a
/// non-null empty Result and Meta.
/// </summary>
public class BaseDataList<TData, TClass> : BaseData where TClass : BaseDataList<TData, TClass>, new() {
    [JsonProperty(PropertyName = "meta")]
    public Meta Meta { get; set; }

    [JsonProperty(PropertyName = "result")]
    public List<TData> Result { get; set; }

    public BaseDataList() { }

    public static TClass CreateEmpty() {
        var emptyList = new TClass();
        emptyList.Result = new List<TData>();
        emptyList.Meta = new Meta();

        return emptyList;
    }
}

public class Meta {
    public Meta() { }

    [JsonProperty(PropertyName = "limit")]
    public int Limit { get; private set; }

    [JsonProperty(PropertyName = "skip")]
    public int Skip { get; private set; }

    [JsonProperty(PropertyName = "count")]
    public int Count { get; private set; }
}
