using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using GameEngine2;

namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Base for strategies that reflect over their own public properties to decide whether a
	/// response carried data and to inherit missing values.
	/// </summary>
	public abstract class AModelStrategy
	{
		/// <summary>
		/// This is a debugging variable
		/// </summary>
		public int deserializeTime;

		protected AModelStrategy() { }

		/// <summary>
		/// Defines how this node data is serialize/deserialized
		/// </summary>
		protected virtual eSerializeType serializeType
		{
			get
			{
				return eSerializeType.eSerializeAll;
			}
		}

		protected virtual eOverwriteType overwriteType
		{
			get
			{
				return eOverwriteType.eOverwriteNone;
			}
		}

		/// <summary>
		/// Only partial serialization merges: each property of this instance that is still null
		/// takes the input's value. Value-type properties are never null, so they are never copied.
		/// </summary>
		public void insertPreviousData(AModelStrategy input, eSerializeType overrideSerialize = eSerializeType.eEmpty)
		{
			eSerializeType serializeType = this.serializeType;
			if (overrideSerialize != eSerializeType.eEmpty)
			{
				serializeType = overrideSerialize;
			}
			
			// input must be the same or a derived type, because the properties are read through
			// this type's PropertyInfo.
			if (input != null && serializeType == eSerializeType.eSerializePartial)
			{
				//loop over our members and if we have a null valued fields copy the values from the input
				foreach (PropertyInfo child in this.GetType().GetProperties())
				{
					if (child.GetValue(this, null) == null)
					{
						child.SetValue(this, child.GetValue(input, null), null);
					}
				}
			}
		}


		/// <summary>
		/// Determines the state of the data recieved and how the Controller should respond to it
		/// </summary>
		/// <returns>The data response.</returns>
		public eDataRecievedResponse determineDataResponse(eOverwriteType overrideOverwrite = eOverwriteType.eEmpty)
		{
			//this is a funky mechanism for pulling in the overwrite value but allowing us to overload it at construction time
			//if we need to.
			eOverwriteType OverwriteType = this.overwriteType;
			if (overrideOverwrite != eOverwriteType.eEmpty)
			{
				OverwriteType = overrideOverwrite;
			}

			//enumerate our fields and determine if they are set/empty
			bool hasData = false;
			// Any single non-null public property counts as received data; value-type properties
			// are always non-null, so one of them makes this always true.
			foreach (PropertyInfo child in this.GetType().GetProperties())
			{
				if (child.Name == string.Empty)
				{
					continue;
				}

				if (child.GetValue(this, null) != null)
				{
					hasData = true;
					break;
				}
			}
			
			if (!hasData)//we did not recieve data on this request
			{
				// check to see if we want to clear it or keep it
				if (OverwriteType == eOverwriteType.eOverwriteNone)
				{
					return eDataRecievedResponse.eNoDataRecievedClear;
				}
				else
				{
					return eDataRecievedResponse.eNoDataRecievedLeave;
				}
			}
			else
			{
				return eDataRecievedResponse.eDataRecieved;
			}
		}
		
		/// <summary>
		/// Determines if this model data should be overwritten or kept around until it is explicitly removed
		/// </summary>
		/// <returns><c>true</c> if this instance should clear; otherwise, <c>false</c>.</returns>
		public eOverwriteType shouldClear()
		{
			return overwriteType;
		}
		
		/// <summary>
		/// Gets the value of a field of type T, looked up by name when one is given.
		/// </summary>
		public T getData<T>(string name = "")
		{
			// Unnamed lookups scan public fields, not properties, and the last matching field
			// wins; when nothing matches, default(T) is returned.
			T ret = default(T);
			
			if (name == string.Empty)
			{
				FieldInfo[] fields = this.GetType().GetFields();
				for (int i = 0; i < fields.Length; i++)
				{
					if (fields[i].GetValue(this) is T)
					{
						ret = (T)fields[i].GetValue(this);
					}
				}
			}
			else
			{
				FieldInfo fieldNode = this.GetType().GetField(name);
				if (fieldNode != null && fieldNode.GetValue(this) is T)
				{
					ret = (T)fieldNode.GetValue(this);
				}   
			}
			
			return ret;
		}


		/// <summary>
		/// Stub method that allows for the mapping between field names found in an object and the associated data model.
		/// Used in the case where the complex model field names cannot be mapped directly from the name.
		/// 
		/// NOTE: Currently keys=Model Property Name, values=DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData.SlotsModels
		/// </summary>
		/// <returns>The <see cref="System.String"/> mapping of object property names to complex model property names.</returns>
		public Dictionary<string, string> getRemappedFields()
		{
			return null;
		}

		/// <summary>
		/// This method will be called when the model is first deserialized
		/// so that the model can do any initial processing of the data before
		/// it is pushed to controllers that will be listening to it
		/// </summary>
		public virtual void processData()
		{
			
		}
	}
}
