/*
 * Base class for model strategies. Subclasses declare public properties that are filled from a
 * response section, and this class reflects over them to decide whether data arrived and to carry
 * unset values over from the previous instance. It also reads public fields by name or by type.
 * Subclasses tune behaviour through serializeType, overwriteType, processData and translateData.
 * GE2ComponentModel calls determineDataResponse, then insertPreviousData, then processData, then
 * translateData.
 */
using System.Collections.Generic;
using System.Reflection;

namespace GameEngine2.ModelStrategies
{
    public abstract class AModelStrategy
    {
        #region MEMBERS
        /// <summary>
        /// Stamped by GE2ComponentModel with its pass counter; a higher value is newer.
        /// </summary>
        public int deserializeTime;
        #endregion MEMBERS
        #region FUNCTIONS
        protected AModelStrategy()
        {

        }

        /// <summary>
        /// The default eSerializeAll copies nothing from the previous instance. eSerializePartial
        /// fills this instance's null properties from it.
        /// </summary>
        protected virtual eSerializeType serializeType
        {
            get { return eSerializeType.eSerializeAll; }
        }

        /// <summary>
        /// The default eOverwriteNone keeps the stored strategy through passes that bring no data.
        /// eOverwriteClear drops it at the start of every pass.
        /// </summary>
        protected virtual eOverwriteType overwriteType
        {
            get { return eOverwriteType.eOverwriteNone; }
        }

        /// <summary>
        /// A non-empty override replaces serializeType. Only eSerializePartial copies anything:
        /// each public property that is null here takes the value input holds. Value-type
        /// properties are never null, so an int left at 0 stays 0. input must be this type or a
        /// subtype, since GetValue on an unrelated object throws.
        /// </summary>
        public void insertPreviousData(AModelStrategy input, ModelStrategies.eSerializeType overrideSerialize = ModelStrategies.eSerializeType.eEmpty)
        {
            ModelStrategies.eSerializeType type = serializeType;
            if (overrideSerialize != ModelStrategies.eSerializeType.eEmpty) { type = overrideSerialize; }

            if (input != null)
            {
                if (type == ModelStrategies.eSerializeType.eSerializePartial)
                {
                    PropertyInfo[] thisProperties = this.GetType().GetProperties();
                    for (int thisIndex = 0; thisIndex < thisProperties.Length; ++thisIndex)
                    {
                        if (thisProperties[thisIndex].GetValue(this, null) == null)
                        {
                            thisProperties[thisIndex].SetValue(this, thisProperties[thisIndex].GetValue(input, null), null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports data received as soon as any public property is non-null. A subclass with a
        /// value-type property therefore always reports data. With no non-null property, the
        /// overwrite type, or a non-empty override of it, picks clear or leave.
        /// </summary>
        public ModelStrategies.eDataRecievedResponse determineDataResponse(eOverwriteType overrideOverwrite = eOverwriteType.eEmpty)
        {
            eOverwriteType type = overwriteType;
            if (overrideOverwrite != eOverwriteType.eEmpty) { type = overrideOverwrite; }

            bool anyChanges = false;

            PropertyInfo[] properties = this.GetType().GetProperties();
            for (int index = 0; index < properties.Length; ++index)
            {
                if (properties[index].Name == string.Empty)
                {
                    continue;
                }

                if (properties[index].GetValue(this, null) != null)
                {
                    anyChanges = true;
                    break;
                }
            }

            if (anyChanges)
            {
                return ModelStrategies.eDataRecievedResponse.eDataRecieved;
            }
            else if (type == ModelStrategies.eOverwriteType.eOverwriteClear)
            {
                return ModelStrategies.eDataRecievedResponse.eNoDataRecievedClear;
            }
            else
            {
                return ModelStrategies.eDataRecievedResponse.eNoDataRecievedLeave;
            }
        }

        /// <summary>
        /// Returns the strategy's own overwriteType and ignores any override passed to
        /// determineDataResponse.
        /// </summary>
        public ModelStrategies.eOverwriteType shouldClear()
        {
            return overwriteType;
        }

        /// <summary>
        /// Reads public fields, not the properties used above. Without a name, it returns the last
        /// field whose value is a T; null fields never match. With int fields holding 3 then 7, it
        /// returns 7. With a name, a missing field or a value of another type returns default(T).
        /// </summary>
        public T getData<T>(string name = "")
        {
            T value = default(T);

            if (string.IsNullOrEmpty(name))
            {
                FieldInfo[] fields = this.GetType().GetFields();
                foreach (FieldInfo field in fields)
                {
                    object data = field.GetValue(this);
                    if (data is T)
                    {
                        value = (T)field.GetValue(this);
                    }
                }
            }
            else
            {
                FieldInfo fieldInfo = this.GetType().GetField(name);
                if (fieldInfo != null)
                {
                    object data = fieldInfo.GetValue(this);

                    if (data is T)
                    {
                        value = (T)fieldInfo.GetValue(this);
                    }
                }
            }

            return value;
        }

        public Dictionary<string, string> getRemappedFields()
        {
            return null;
        }

        /// <summary>
        /// Runs after the merge with previous data and before the strategy is stored.
        /// </summary>
        public virtual void processData() { }

        /// <summary>
        /// The base version returns null. GE2ComponentModel stores the result under the translated
        /// alias and then sets its deserializeTime, so a strategy used as a translation base must
        /// override this to return a strategy.
        /// </summary>
        public virtual AModelStrategy translateData()
        {
            return null;
        }

        #endregion FUNCTIONS
    }
}
