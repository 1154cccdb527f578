/*
 * Concrete serializable map from drop ingredient type to an integer count.
 */
using System;
using Belsavel.Core;

namespace Belsavel.Game {

[Serializable()]
public class DropIngredientTypeCountDictionary : SerializableDictionary<DropIngredientType, int> {
}
}
