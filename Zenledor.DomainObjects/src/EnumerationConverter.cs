using System;
using System.Collections.Generic;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Maps stored integers onto enumeration members. A value the enumeration does not declare is
    /// replaced by a default and reported through OnValueNotIncluded, instead of being cast as is.
    /// </summary>
    public static class EnumerationConverter
    {
        #region Fields

		/// <summary>
		/// Types accepted by the overloads without defaultValue. For these, -1 is the fallback.
		/// </summary>
		private static List<System.Type> s_KnownEnumerations;

        #endregion

        #region Methods

        static EnumerationConverter()
        {
            s_KnownEnumerations = new List<Type>();

            // Adding an enumeration here lets the two-argument overload accept it. It must have an
            // int underlying type, because that overload skips the checks in _ConvertToEnumValue.
            // Most of these declare -1 as their undefined member.
            s_KnownEnumerations.AddRange(new Type[]
			{
				typeof(ChannelTypes),
				typeof(DataSizes),
				typeof(DataTypes),
				typeof(WindowTypes),
				typeof(AverageTypes),
				typeof(SyncTypes),
				typeof(SignalTypes),
				typeof(ValueTypes),
				typeof(BandTypes),
				typeof(UnitGroups),
				typeof(CalcNotations),
				typeof(UnitTypes),
				typeof(DirectionTypes),
				typeof(ParamRegionTypes),
				typeof(EventStatusTypes),
				typeof(SegmentTypes),
				typeof(LinkTypes),
				typeof(EventGroupTypes),
				typeof(MachineStateTypes),
				typeof(MachineRegimeTypes),
				typeof(AstdStateTypes),
				typeof(MachineEventTypes),
				typeof(ValidityDataTypes),
				typeof(DataSourceTypes),
				typeof(TransducerTypes),
				typeof(DeviceConnectionStatus),
				typeof(DeviceGroups),
				typeof(BaudRates),
                typeof(RouteTypes),
                typeof(ChannelOverloadKinds),
                typeof(SavedPointTypes),
                typeof(ChannelStateTypes),
                typeof(Astd3DataFileTypes),
                typeof(InspRepParametersFilter),
                typeof(InspRepRegionsFilter),
                typeof(InspRepTimeIntervalFilter),
                typeof(InspRepPointNamesFilter),
                typeof(InspRepNodeType),
                typeof(InspRepAssertCode),
                typeof(InspRepPrognosisStatus),
                typeof(CalculatedDestinationProperties),
                typeof(TransducerInputTypes),
                typeof(SwitchingStates)
			});
        }

        #region EnumValueConverterMessage
        /// <summary>
        /// Сообщение, которое генерируется в том случае, когда в конвертере для преобразования
        /// целочисленного представления перечисления обнаруживается целочисленное значение, которое
        /// не определено в заданном перечислении.
        /// </summary>
        public class EnumConverterEventArgs : EventArgs
        {
			/// <summary>
			/// Тип перечисления, который не сумел обработать конвертер
			/// </summary>
            public readonly Type EnumType;

			/// <summary>
			/// Не преобразованное конвертером число
			/// </summary>
            public readonly int? UnconvertedValue;

			/// <summary>
			/// Значение из перечисления, которое по неизвестной причине не задействовано в 
			/// преобразовании числа в перечисление.
			/// </summary>
			public readonly int DefaultValue;

            /// <summary>
            /// Internal, so only the converter creates these arguments.
            /// </summary>
            internal EnumConverterEventArgs(Type enumType, int? unconvertedValue, int defaultValue)
            {
                EnumType = enumType;
                UnconvertedValue = unconvertedValue;
				DefaultValue = defaultValue;
            }
        };

		private static void _SendMessageForUndefinedValue(Type enumType, int? unconvertedValue, int defaultValue)
		{
            // With no subscribers the fallback still happens, just without a report.
            if (OnValueNotIncluded != null)
			{
				// The sender is the converter type itself, because the event is static and there
				// is no instance.
				OnValueNotIncluded(typeof(EnumerationConverter), new EnumConverterEventArgs(enumType, unconvertedValue, defaultValue));
			}
		}
        #endregion

        #region ConvertToEnumValueMethod
        private static int _ConvertToEnumValue
        (
            Type sourceEnum, 
            int? primitiveValue,
            int defaultValue,
            bool testSourceEnum
        )
        {
            // A null sourceEnum is rejected on every path, whether or not testSourceEnum is set.
            if (sourceEnum==null)
            {
                throw new ArgumentNullException("EnumerationConverter: sourceEnum не может быть null."); 
            }
            else if (testSourceEnum)
            {
                if (!sourceEnum.IsEnum)
                {
                    throw new ArgumentException("EnumerationConverter: sourceEnum is not enumeration."); 
                }
                // The loops below unbox each member as int, which needs an int underlying type. A
                // byte or long enumeration would throw InvalidCastException there.
                Type underlyingType = Enum.GetUnderlyingType(sourceEnum);
                if (underlyingType != typeof(int) )
                { 
                    throw new ArgumentException("EnumerationConverter: UnderlyingType of sourceEnum is not int."); 
                }

                // defaultValue must itself be a declared member. For example, -1 passes for
                // AverageTypes but 0 does not.
                bool sourceEnumeratesDefaultValue = false;
                foreach (int item in Enum.GetValues(sourceEnum))
                {
                    if (defaultValue == item)
                    {
                        sourceEnumeratesDefaultValue = true;
                        break;
                    }
                }
                if (!sourceEnumeratesDefaultValue)
                {
                    throw new ArgumentOutOfRangeException("EnumerationConverter: sourceEnum not includes defaultValue");
                }
            }

			// Null input is treated like an undeclared value: it is reported, then defaultValue is
			// returned.
			if (!primitiveValue.HasValue)
			{
				_SendMessageForUndefinedValue(sourceEnum, primitiveValue, -1);
				return defaultValue;
			}

            // Linear scan over the declared values. For a [Flags] type a combination is not a
            // declared value: InspRepParametersFilter 1|4 = 5 falls back to the default.
            foreach (int item in Enum.GetValues(sourceEnum))
            {
                if (primitiveValue.Value == item)
                {
					return item;
				}
			}

			_SendMessageForUndefinedValue(sourceEnum, primitiveValue, -1);
			return defaultValue;
        }

        /// <summary>
        /// Преобразовать nullable integer (int?) к типу sourceEnum.
		/// Если null не определен в перечислении, то в качестве значения по умолчанию выступает -1.
        /// </summary>
        /// <param name="sourceEnum">Перечисление, в которое требуется конвертировать значение primitiveValue</param>
        /// <param name="primitiveValue">nullable int</param>
        /// <returns>Значение типа sourceEnum, либо значение по умолчанию, которое равно -1</returns>
        /// <exception cref="ArgumentNullException">Если sourceEnum == null.</exception>
        public static int ConvertToEnumValue(Type sourceEnum, int? primitiveValue)
        {
            // This membership check stands in for the enumeration checks that the call below
            // skips.
            if (!s_KnownEnumerations.Contains(sourceEnum))
            {
                throw new ArgumentException("EnumerationConverter: для заданного типа не задано значение по умолчанию!");
            }

            return _ConvertToEnumValue(sourceEnum, primitiveValue, -1, false);
        }

		/// <summary>
		/// Преобразовать nullable integer (int?) к типу sourceEnum.
        /// Если null не определён в перечислении, то в качестве значения по умолчанию выступает -1.
        /// </summary>
        /// <param name="sourceEnum">Перечисление, в которое требуется конвертировать значение primitiveValue</param>
        /// <param name="primitiveValue">nullable int</param>
        /// <param name="threadLock">Obect</param>
        /// <returns>Значение типа sourceEnum, либо значение по умолчанию, которое равно -1</returns>
        /// <exception cref="ArgumentNullException">Если sourceEnum == null.</exception>
        public static int ConvertToEnumValue(Type sourceEnum, int? primitiveValue, object threadLock)
        {
            int tmp;

            // This only serialises callers that pass the same object. A null threadLock makes lock
            // throw ArgumentNullException.
            lock(threadLock)
            {
                tmp = ConvertToEnumValue(sourceEnum, primitiveValue);
            }

            return tmp;
        }
        /// <summary>
        /// Преобразовать nullable integer (int?) к типу sourceEnum
        /// Если null не определён в перечислении, то в качестве значения по умолчанию выступает defaultValue.
        /// </summary>
        /// <param name="sourceEnum">Перечисление, в которое требуется конвертировать значение primitiveValue</param>
        /// <param name="primitiveValue">nullable int</param>
        /// <param name="defaultValue">Значение по умолчанию, которое возвращает метод, 
        /// в случае неуспешного преобразования</param>
        /// <returns>Значение типа sourceEnum, либо заданное пользователем значение по умолчанию</returns>
        /// <exception cref="ArgumentNullException">Если sourceEnum == null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Если sourceEnum не содержит defaultValue.</exception>
        public static int ConvertToEnumValue(Type sourceEnum, int? primitiveValue, int defaultValue)
        {
            // Full validation of sourceEnum and defaultValue runs on every call, so any int-based
            // enumeration can be used here, listed or not.
            return _ConvertToEnumValue(sourceEnum, primitiveValue, defaultValue, true);
        }

        /// <summary>
        /// Преобразовать nullable integer (int?) к типу sourceEnum.
        /// Если null не определен в перечислении, то в качестве значения по умолчанию выступает defaultValue.
        /// </summary>
        /// <param name="sourceEnum">Перечисление, в которое требуется конвертировать значение primitiveValue</param>
        /// <param name="primitiveValue">nullable int</param>
        /// <param name="defaultValue">Значение по умолчанию, которое возвращает метод, 
        /// в случае неуспешного преобразования</param>
        /// <param name="threadLock">Obect</param>
        /// <returns>Значение типа sourceEnum, либо заданное пользователем значение по умолчанию</returns>
        /// <exception cref="ArgumentNullException">Если sourceEnum == null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Если sourceEnum не содержит defaultValue.</exception>
        public static int ConvertToEnumValue(Type sourceEnum, int? primitiveValue, int defaultValue, object threadLock)
        {
            int tmp;

            lock (threadLock)
            {
                tmp = _ConvertToEnumValue(sourceEnum, primitiveValue, defaultValue, true);
            }
            return tmp;
        }
        #endregion
        #endregion

        #region Événements
        /// <summary>
        /// Событие при конвертации числа в перечисление и число не включено в перечисление
        /// </summary>
        public static event System.EventHandler<EnumConverterEventArgs> OnValueNotIncluded;
        #endregion
    }
}
