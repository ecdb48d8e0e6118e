/*
 * Converts argument values between the Single, SinglesList, Range, RangesList and Complex kinds,
 * and merges two values into one. Merge2ArgumentsValues first asks GetMatchingArgumentType for a
 * kind that can hold both values. It then converts each side to that kind with TransformArgument
 * in non-strict mode and concatenates their lists into a new value. Anything that cannot become a
 * flat list or a range list is wrapped as Complex by transformToComplexValue, and unsupported
 * kinds raise CnDD7SqlArgumentsException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.D7Sql.Arguments.Values
{
    public static class Helper
    {

        /// <summary>
        /// Returns the kind that can hold both values: two singles give a SinglesList, a single
        /// with a range gives a RangesList, and a SinglesList combined with a range or RangesList
        /// gives Complex. For example, Single with Range gives RangesList, and SinglesList with
        /// Range gives Complex.
        /// </summary>
        public static ArgumentTypeEnum GetMatchingArgumentType(ArgumentTypeEnum type1, ArgumentTypeEnum type2)
        {
            // Zero marks "no match" and stays set for any pair the switch does not list, and those
            // pairs throw below. This includes Zero itself, and a Complex second type unless the
            // first type is also Complex.
            ArgumentTypeEnum rslt = ArgumentTypeEnum.Zero;

            switch (type1)
            {
                case ArgumentTypeEnum.Single:
                    {
                        switch (type2)
                        {
                            case ArgumentTypeEnum.Single: rslt = ArgumentTypeEnum.SinglesList; break;
                            case ArgumentTypeEnum.Range: rslt = ArgumentTypeEnum.RangesList; break;
                            case ArgumentTypeEnum.SinglesList:
                            case ArgumentTypeEnum.RangesList: rslt = type2; break;
                        }
                    }
                    break;
                case ArgumentTypeEnum.SinglesList:
                    {
                        switch (type2)
                        {
                            case ArgumentTypeEnum.Single:
                            case ArgumentTypeEnum.SinglesList: rslt = ArgumentTypeEnum.SinglesList; break;
                            case ArgumentTypeEnum.Range:
                            case ArgumentTypeEnum.RangesList: rslt = ArgumentTypeEnum.Complex; break;
                        }
                    }
                    break;
                // Range and RangesList share one rule: combined with a Single, a Range or a
                // RangesList they give RangesList, and with a SinglesList they give Complex.
                case ArgumentTypeEnum.Range:
                case ArgumentTypeEnum.RangesList:
                    {
                        switch (type2)
                        {
                            case ArgumentTypeEnum.Single:
                            case ArgumentTypeEnum.Range:
                            case ArgumentTypeEnum.RangesList: rslt = ArgumentTypeEnum.RangesList; break;
                            case ArgumentTypeEnum.SinglesList: rslt = ArgumentTypeEnum.Complex; break;
                        }
                    }
                    break;
                case ArgumentTypeEnum.Complex:
                    {
                        switch (type2)
                        {
                            case ArgumentTypeEnum.Single:
                            case ArgumentTypeEnum.Range:
                            case ArgumentTypeEnum.SinglesList:
                            case ArgumentTypeEnum.RangesList:
                            case ArgumentTypeEnum.Complex: rslt = ArgumentTypeEnum.Complex; break;
                        }
                    }
                    break;
            }

            if (rslt == ArgumentTypeEnum.Zero)
            {
                throw new CnDD7SqlArgumentsException("One of the two criteria type is not supported [" + type1.ToString() + "], [" + type2.ToString() + "]", CnDD7SqlArgumentsExceptionEnum.UnknownValueType);
            }

            return rslt;
        }

        /// <summary>
        /// Helper method to throw an exception
        /// </summary>
        /// <param name="type1">current type of the value</param>
        /// <param name="type2">expected type of the value</param>
        private static void throwCantConvertArgumentType(ArgumentTypeEnum type1, ArgumentTypeEnum type2)
        {
            throw new CnDD7SqlArgumentsException("can't convert from [" + type1.ToString() + "] to [" + type2.ToString() + "]", CnDD7SqlArgumentsExceptionEnum.ValueConversion);
        }

        /// <summary>
        /// Returns value itself when it is already Complex. Otherwise it builds a new ComplexValue
        /// whose list holds value as its only member, so this step never nests one Complex inside
        /// another.
        /// </summary>
        private static IValue transformToComplexValue(IValue value)
        {
            IValue rslt;
            if (value.ArgumentType == ArgumentTypeEnum.Complex)
            {
                rslt = value;
            }
            else
            {
                rslt = new ComplexValue();
                IList<IValue> listOfValues = new List<IValue>();
                listOfValues.Add(value);
                rslt.Data = listOfValues;
            }

            return rslt;
        }

        /// <summary>
        /// Tranform a IValue into another type
        /// </summary>
        /// <param name="value">the value to transform</param>
        /// <param name="targetType">new type</param>
        /// <param name="strict">if true, forbid the transformation if lost of information</param>
        public static IValue TransformArgument(IValue value, ArgumentTypeEnum targetType, bool strict)
        {
            // value must not be null. Its current kind and the target pick a case below, and the
            // result is value itself, a new value of the target kind, or a Complex wrapper.
            ArgumentTypeEnum sourceType = value.ArgumentType;
            IValue rslt;
            switch (targetType)
            {
                case ArgumentTypeEnum.Single:
                    // Nothing is narrowed to Single: any other source is wrapped as Complex, and
                    // strict is not checked here.
                    if (sourceType == ArgumentTypeEnum.Single)
                    {
                        rslt = value;
                    }
                    else
                    {
                        rslt = transformToComplexValue(value);
                    }
                    break;
                case ArgumentTypeEnum.SinglesList:
                    switch (sourceType)
                    {
                        case ArgumentTypeEnum.Single:
                            {
                                // A single value becomes a one-element list that holds the same
                                // Data object, so Single 5 becomes SinglesList [5].
                                rslt = new SingleValueList();
                                IList<object> values = new List<object>();
                                values.Add(value.Data);
                                rslt.Data = values;
                            }
                            break;
                        case ArgumentTypeEnum.SinglesList:
                            rslt = value;
                            break;
                        default:
                            // Range, RangesList and Complex sources cannot become a flat list, so
                            // they are wrapped as Complex without a strict check.
                            rslt = transformToComplexValue(value);
                            break;
                    }
                    break;
                case ArgumentTypeEnum.Range:
                    switch (sourceType)
                    {
                        case ArgumentTypeEnum.Single:
                            {
                                rslt = new ValueRange();
                                // A single value becomes the degenerate range whose Low and High
                                // are the same object, so 5 becomes [5...5].
                                rslt.Data = new OneValueRange() { Low = value.Data, High = value.Data };
                            }
                            break;
                        case ArgumentTypeEnum.Range:
                            rslt = value;
                            break;
                        case ArgumentTypeEnum.RangesList:
                            {
                                IList<OneValueRange> ranges = (IList<OneValueRange>)value.Data;
                                // Exactly one range is unwrapped to a plain Range that holds that
                                // same OneValueRange. With zero or several ranges, strict mode
                                // throws; otherwise a new list with the same ranges is returned,
                                // so the result kind is RangesList rather than Range.
                                if (1 == ranges.Count)
                                {
                                    rslt = new ValueRange();
                                    rslt.Data = ranges.First();
                                }
                                else
                                {
                                    if (strict)
                                        throwCantConvertArgumentType(sourceType, targetType);

                                    rslt = new ValueRangeList();
                                    IList<OneValueRange> rangesList = new List<OneValueRange>();
                                    foreach (OneValueRange onerange in ranges)
                                    {
                                        rangesList.Add(onerange);
                                    }
                                    rslt.Data = rangesList;
                                }
                            }
                            break;
                        default:
                            // SinglesList and Complex sources cannot become a range: strict mode
                            // throws, and otherwise they are wrapped as Complex.
                            if (strict)
                                throwCantConvertArgumentType(sourceType, targetType);
                            rslt = transformToComplexValue(value);
                            break;
                    }
                    break;
                case ArgumentTypeEnum.RangesList:
                    switch (sourceType)
                    {
                        case ArgumentTypeEnum.Single:
                            {
                                // Single 5 becomes a list holding the one range [5...5], and a
                                // Range source becomes a list holding its existing OneValueRange.
                                rslt = new ValueRangeList();
                                IList<OneValueRange> r1 = new List<OneValueRange>();
                                r1.Add(new OneValueRange() { Low = value.Data, High = value.Data });
                                rslt.Data = r1;
                            }
                            break;
                        case ArgumentTypeEnum.Range:
                            {
                                rslt = new ValueRangeList();
                                IList<OneValueRange> r1 = new List<OneValueRange>();
                                r1.Add((OneValueRange)value.Data);
                                rslt.Data = r1;
                            }
                            break;
                        case ArgumentTypeEnum.RangesList:
                            rslt = value;
                            break;
                        default:
                            // SinglesList and Complex sources: strict mode throws, and otherwise
                            // they are wrapped as Complex.
                            if (strict)
                                throwCantConvertArgumentType(sourceType, targetType);
                            rslt = transformToComplexValue(value);
                            break;
                    }
                    break;
                case ArgumentTypeEnum.Complex:
                    if (strict && targetType != ArgumentTypeEnum.Complex)
                        throwCantConvertArgumentType(sourceType, targetType);
                    // Any source is wrapped as Complex, and an existing Complex value is returned
                    // as it is.
                    rslt = transformToComplexValue(value);
                    break;
                default:
                    // Zero, or any kind without a case here, is rejected as an unknown type.
                    throw new CnDD7SqlArgumentsException("Unexpected target value type [" + targetType.ToString() + "]", CnDD7SqlArgumentsExceptionEnum.UnknownValueType);
            }
            return rslt;
        }

        /// <summary>
        /// Merge two values inside a new value
        /// </summary>
        /// <param name="value1">first value</param>
        /// <param name="value2">second value</param>
        public static IValue Merge2ArgumentsValues(IValue value1, IValue value2)
        {
            // Throws for any pair GetMatchingArgumentType cannot combine, before any conversion is
            // tried.
            ArgumentTypeEnum type = GetMatchingArgumentType(value1.ArgumentType, value2.ArgumentType);
            IValue rslt = null;

            // The chosen kind always accepts both sides, so the casts below match. For SinglesList
            // both sides are singles or single lists, and for RangesList both are singles, ranges
            // or range lists.
            IValue submerge1 = TransformArgument(value1, type, false);
            IValue submerge2 = TransformArgument(value2, type, false);

            switch (type)
            {
                case ArgumentTypeEnum.SinglesList:
                    {
                        rslt = new SingleValueList();

                        // The first value's members are copied into a new list, so value1 is not
                        // changed.
                        IList<object> vals1 = new List<object>((IList<object>)((SingleValueList)submerge1).Data);
                        // value2's members are appended in order after value1's, so Single 5
                        // merged with SinglesList [1, 2] gives [5, 1, 2]. The second list itself
                        // is only read.
                        IList<object> vals2 = (IList<object>)((SingleValueList)submerge2).Data;
                        foreach (object obj in vals2)
                        {
                            vals1.Add(obj);
                        }
                        rslt.Data = vals1;
                    }
                    break;
                case ArgumentTypeEnum.RangesList:
                    {
                        rslt = new ValueRangeList();

                        // Range [1...3] merged with Single 7 gives the list [1...3], [7...7]. The
                        // OneValueRange objects are shared with the inputs, not copied.
                        IList<OneValueRange> vals1 = new List<OneValueRange>((IList<OneValueRange>)((ValueRangeList)submerge1).Data);
                        IList<OneValueRange> vals2 = (IList<OneValueRange>)((ValueRangeList)submerge2).Data;
                        foreach (OneValueRange obj in vals2)
                        {
                            vals1.Add(obj);
                        }
                        rslt.Data = vals1;
                    }
                    break;
                case ArgumentTypeEnum.Complex:
                    {
                        rslt = new ComplexValue();

                        // When value1 is already Complex, its members are copied into a new list
                        // that receives value2's members.
                        IList<IValue> vals1 = new List<IValue>((IList<IValue>)((ComplexValue)submerge1).Data);
                        // A Complex second value contributes its members flattened, while a
                        // non-Complex one was wrapped and so is added as a single member. For
                        // example, SinglesList [1, 2] with Range [3...4] gives a Complex list of
                        // those two values.
                        IList<IValue> vals2 = (IList<IValue>)((ComplexValue)submerge2).Data;
                        foreach (IValue obj in vals2)
                        {
                            vals1.Add(obj);
                        }
                        rslt.Data = vals1;
                    }
                    break;
                default:
                    throw new CnDD7SqlArgumentsException("Unexpected argument type returned ([" + type.ToString() + "]) for mixing two criterias of type [" + value1.ArgumentType.ToString() + "] and [" + value2.ArgumentType.ToString() + "]",
                        CnDD7SqlArgumentsExceptionEnum.UnknownValueType);
            }

            return rslt;
        }

        /// <summary>
        /// Generic method to throw an exception
        /// </summary>
        public static void ThrowUnsupportedArgumentType(ArgumentTypeEnum type)
        {
            // Always throws, and tags the error UnsupportedValueType rather than the
            // UnknownValueType used elsewhere in this class.
            throw new CnDD7SqlArgumentsException("Unsupported Argument Type [" + type.ToString() + "]", CnDD7SqlArgumentsExceptionEnum.UnsupportedValueType);
        }

    }
}
