/*
 * Turns a type name string into a Type, where the name may be a closed generic with bracketed
 * argument descriptions and a trailing array suffix. GetComplexType is the entry point. For a
 * generic name, DecodeGenericType yields the open name, each argument description and the suffix.
 * SplitFullTypeDescription then splits each argument into name and assembly, and GetComplexType
 * recurses on it. Only non-generic names and open generic names reach the caller's BindToType
 * delegate, and malformed input raises ArgumentException with a short code.
 */
namespace torneTec.FlexRayMM.ProjectManager
{
    using System;

    internal class ComplexTypeHelper
    {
        /// <summary>
        /// Splits at the first comma outside brackets, so "A`1[[B, x]], y" gives "A`1[[B, x]]" and
        /// " y", with the leading space kept. With no such comma the whole string is the type name
        /// and assemblyName stays null.
        /// </summary>
        private static void SplitFullTypeDescription(string fullTypeDescription, out string typeName, out string assemblyName)
        {
            typeName = null;
            assemblyName = null;
            char[] separators = new char[] { ',', '[', ']' };
            int depth = 0;
            int startIndex = 0;
            // The search begins at index 1, so the first character is never taken as a separator.
            // A string shorter than two characters skips the loop and throws.
            while (startIndex + 1 < fullTypeDescription.Length)
            {
                startIndex = fullTypeDescription.IndexOfAny(separators, startIndex + 1);
                if (startIndex < 0)
                {
                    // Reaching the end with brackets still open means the description is
                    // unbalanced.
                    if (depth != 0)
                    {
                        throw new ArgumentException("1");
                    }
                    typeName = fullTypeDescription;
                    return;
                }
                switch (fullTypeDescription[startIndex])
                {
                    case ',':
                        if (depth == 0)
                        {
                            typeName = fullTypeDescription.Substring(0, startIndex);
                            // A trailing comma leaves assemblyName null rather than empty.
                            if ((startIndex + 1) < fullTypeDescription.Length)
                            {
                                assemblyName = fullTypeDescription.Substring(startIndex + 1);
                            }
                            return;
                        }
                        break;

                    case '[':
                        depth++;
                        break;

                    case ']':
                        depth--;
                        break;
                }
            }
            // Reached when the last separator found is the final character and no top-level comma
            // came before it, as in "A[]".
            throw new ArgumentException("2");
        }

        private static bool IsGeneric(string typeName) =>
            (typeName.IndexOf('`') >= 0);

        /// <summary>
        /// Splits a generic name such as "A`2[[B, x],[C, y]][]" into the open name "A`2", the
        /// argument descriptions "B, x" and "C, y" and the array suffix "[]". The numbers after the
        /// backticks fix how many arguments must be found.
        /// </summary>
        private static void DecodeGenericType(string fullGenericType, out string genericType, out string[] fullInnerTypes, out string arraySuffix)
        {
            if (!IsGeneric(fullGenericType))
            {
                throw new ArgumentException("1");
            }
            int index = fullGenericType.IndexOf('`');
            if ((index + 1) > fullGenericType.Length)
            {
                throw new ArgumentException("2");
            }
            // The first '[' after the backtick opens the argument list, and everything before it,
            // nested names included, is the open type name.
            int bracketIndex = fullGenericType.IndexOf('[', index + 1);
            if (bracketIndex < 0)
            {
                throw new ArgumentException("3");
            }
            genericType = fullGenericType.Substring(0, bracketIndex);
            // A nested type such as "A`1+B`1" takes the arguments of each name it is nested in.
            long argumentCount = 0;
            foreach (string nestedName in genericType.Split('+'))
            {
                int countIndex = nestedName.IndexOf('`');
                if (countIndex >= 0)
                {
                    // "A`1+B`2" adds 1 and 2, so three arguments are expected. A non-numeric count
                    // makes Convert.ToInt64 throw.
                    argumentCount += Convert.ToInt64(nestedName.Substring(countIndex + 1));
                }
            }
            fullInnerTypes = new string[argumentCount];
            char[] separators = new char[] { ',', '[', ']' };
            // Scanning starts just past the opening bracket, so depth 0 means directly inside the
            // argument list. The ']' closing that list drops depth to -1, which ends the loop.
            int startIndex = bracketIndex;
            int depth = 0;
            int innerIndex = 0;
            int innerStart = bracketIndex;
            while (((startIndex + 1) < fullGenericType.Length) && (depth >= 0))
            {
                startIndex = fullGenericType.IndexOfAny(separators, startIndex + 1);
                if (startIndex < 0)
                {
                    throw new ArgumentException("4");
                }
                switch (fullGenericType[startIndex])
                {
                    case ',':
                        // Only commas at depth 0 separate arguments, while the comma inside "[B,
                        // x]" sits at depth 1. Trimming strips every leading and trailing comma
                        // and bracket, turning "[[B, x]" into "B, x".
                        if (depth == 0)
                        {
                            if (innerIndex >= fullInnerTypes.Length)
                            {
                                throw new ArgumentException("5");
                            }
                            fullInnerTypes[innerIndex] = fullGenericType.Substring(innerStart, startIndex - innerStart);
                            fullInnerTypes[innerIndex] = fullInnerTypes[innerIndex].Trim(separators);
                            innerIndex++;
                            innerStart = startIndex + 1;
                        }
                        break;

                    case '[':
                        depth++;
                        break;

                    case ']':
                        // A ']' at depth 0 closes the list and completes the last argument, so
                        // "[C, y]" becomes "C, y" after trimming.
                        if (depth == 0)
                        {
                            if (innerIndex >= fullInnerTypes.Length)
                            {
                                throw new ArgumentException("5");
                            }
                            fullInnerTypes[innerIndex] = fullGenericType.Substring(innerStart, startIndex - innerStart);
                            fullInnerTypes[innerIndex] = fullInnerTypes[innerIndex].Trim(separators);
                            innerIndex++;
                            innerStart = startIndex + 1;
                        }
                        depth--;
                        break;
                }
            }
            // A depth that is still non-negative means the list never closed, and a count below
            // the expected one means arguments are missing.
            if ((depth >= 0) || (innerIndex != fullInnerTypes.Length))
            {
                throw new ArgumentException("7");
            }
            // startIndex now points at the closing bracket, so the suffix is whatever follows it,
            // either "" or something like "[]".
            arraySuffix = fullGenericType.Substring(startIndex + 1);
        }

        /// <summary>
        /// The open type is looked up with the outer assemblyName, and each argument with the
        /// assembly from its own description, to any nesting depth.
        /// </summary>
        public static Type GetComplexType(string typeName, string assemblyName, BindToType GetNormalType)
        {
            if (IsGeneric(typeName))
            {
                string genericTypeName;
                string[] innerTypes;
                string arraySuffix;
                DecodeGenericType(typeName, out genericTypeName, out innerTypes, out arraySuffix);
                // The delegate receives the name with its backtick count, for example "A`2".
                Type normalType = GetNormalType(assemblyName, genericTypeName);
                Type[] typeArguments = new Type[innerTypes.Length];
                for (int i = 0; i < innerTypes.Length; i++)
                {
                    string innerTypeName;
                    string innerAssemblyName;
                    SplitFullTypeDescription(innerTypes[i], out innerTypeName, out innerAssemblyName);
                    typeArguments[i] = GetComplexType(innerTypeName, innerAssemblyName, GetNormalType);
                }
                // MakeGenericType throws if the open type's parameter count differs from the
                // number of arguments found.
                normalType = normalType.MakeGenericType(typeArguments);
                // Each "[]" or "[,]" after the argument list makes an array of the type before it.
                foreach (string rank in arraySuffix.Split(new char[] { '[' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Splitting "[][,]" on '[' gives "]" and ",]". The first piece makes a vector
                    // through MakeArrayType(), and the second counts two pieces and makes a rank-2
                    // array, applied in that order.
                    normalType = (rank == "]") ? normalType.MakeArrayType() : normalType.MakeArrayType(rank.Split(',').Length);
                }
                return normalType;
            }
            // Non-generic names, including any array suffix, go to the delegate unchanged.
            return GetNormalType(assemblyName, typeName);
        }
    }
}
