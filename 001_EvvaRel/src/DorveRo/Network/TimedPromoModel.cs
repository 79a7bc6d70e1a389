/*
 * Holds a timed promotion as an id plus an ordered array of groups, each naming a group, a bundle,
 * a subtitle text and a store decoration type. A model can be filled from a parsed-JSON
 * dictionary, from a LiteConfig TimedPromotion record, or through the Newtonsoft JSON
 * constructors. Only the dictionary path reads a decoration type; every other way of building a
 * group sets it to Classic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.LiteConfig;
using GameEngine2;

namespace DorveRo.Network
{
	public class TimedPromoModel : IJsonParser
	{
		public string PromoId{ get; private set; }
		public TimedPromoGroup[] Groups{ get; private set; }

		public TimedPromoModel() { }

		[Newtonsoft.Json.JsonConstructor]
		public TimedPromoModel(string promoId, TimedPromoGroup[] groups)
		{
			PromoId = promoId;
			Groups = groups;
		}

		/// <summary>
		/// Missing string keys fall back to an empty string; each element of "Groups" is turned
		/// into a dictionary and wrapped in a new TimedPromoGroup, and the resulting fresh array
		/// replaces any earlier Groups.
		/// </summary>
		public void FromDictionary(IDictionary<string, object> dictionary)
		{
			PromoId = TypeUtils.DictionaryValueOrDefault<string>("PromoId", dictionary, string.Empty);
			Groups = JsonParsingExtensions.GetEnumerable(dictionary, "Groups")
			.Select(x => new TimedPromoGroup(JsonParsingExtensions.AsObjectDictionary(x))).ToArray();
		}

		/// <summary>
		/// The `as` cast yields null for input that is not a string-keyed object dictionary, and
		/// that null is handed on to FromDictionary unchanged.
		/// </summary>
		public void FromJson(object parsedJson)
		{
			FromDictionary(parsedJson as IDictionary<string, object>);
		}
		
		/// <summary>
		/// Groups are copied by index through the record's accessor, so their order is kept; a
		/// GroupsLength of 0 gives an empty array rather than null.
		/// </summary>
		public void FromData(DorveRo.LiteConfig.TimedPromotion data)
		{
			this.PromoId = data.PromoId;
			int groupsCount = data.GroupsLength;
			
			TimedPromoGroup[] output = new TimedPromoGroup[groupsCount];
			for (int i =0; i < groupsCount; i++)
			{
				PromotionGroup group = data.GetGroups(i);
				output.SetValue(new TimedPromoGroup(group), i);
			}
			this.Groups = output;
		}
	}

	public class TimedPromoGroup
	{
		public string GroupId{ get; private set; }
		public string BundleId{ get; private set; }
		public string SubTitleText{ get; private set; }
		public StoreDecorationType StoreDecorationType { get; private set; }
		
		public TimedPromoGroup(IDictionary<string, object> dictionary)
		{
			GroupId = TypeUtils.DictionaryValueOrDefault<string>("GroupId", dictionary, string.Empty);
			BundleId = TypeUtils.DictionaryValueOrDefault<string>("BundleId", dictionary, string.Empty);
			SubTitleText = TypeUtils.DictionaryValueOrDefault<string>("SubTitleText", dictionary, string.Empty);
			object tempSTDT;
			// The stored value is matched by enum member name and is case-sensitive, so "1" or a
			// differently cased name is rejected and the group falls back to Classic.
			if(dictionary.TryGetValue("StoreDecorationType", out tempSTDT) && Enum.IsDefined(typeof(StoreDecorationType), tempSTDT.ToString()) )
			{
				this.StoreDecorationType = ((StoreDecorationType)Enum.Parse(typeof(StoreDecorationType), tempSTDT.ToString()));
			}
			else
			{
				this.StoreDecorationType = StoreDecorationType.Classic;
			}
		}
		
		/// <summary>
		/// This path reads no decoration type from the record and always sets Classic.
		/// </summary>
		public TimedPromoGroup(PromotionGroup data)
		{
			this.GroupId = data.GroupId;
			this.BundleId = data.BundleId;
			this.SubTitleText = data.SubtitleText;
			this.StoreDecorationType = StoreDecorationType.Classic;
		}

		[Newtonsoft.Json.JsonConstructor]
		public TimedPromoGroup(string groupID, string bundleID, string subtitleText)
		{
			GroupId = groupID;
			BundleId = bundleID;
			SubTitleText = subtitleText;
			this.StoreDecorationType = StoreDecorationType.Classic;
		}
		
		/// <summary>
		/// Leaves the strings null and StoreDecorationType at its default value instead of setting
		/// it explicitly.
		/// </summary>
		public TimedPromoGroup() { }
	}
}
