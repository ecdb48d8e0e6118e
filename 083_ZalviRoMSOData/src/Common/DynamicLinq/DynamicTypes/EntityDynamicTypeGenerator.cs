using System;
using System.Collections.Generic;
using ZalviRo.Linq.Dynamic;
using ZalviRo.MS.OData.Metadata;

namespace ZalviRo.MS.OData.Common.DynamicLinq.DynamicTypes
{
    public class EntityDynamicTypeGenerator
    {
        /// <summary>
        /// Carries the generated code text and the TypeGenerator that produced it; it may have no
        /// subscribers.
        /// </summary>
        public event OnCodeGeneratedEventHandler OnCodeGenerated;

        private IEntityTypeInfo _entityTypeInfo;
        private string _nameSpace;

        public EntityDynamicTypeGenerator(IEntityTypeInfo customerEntityTypeInfo, string nameSpace)
        {
            _entityTypeInfo = customerEntityTypeInfo;
            _nameSpace = nameSpace;
        }

        public ITypeInformation GenerateDynamicType()
        {
            ITypeInformation typeInformation = null;

            List<IFieldDefinition> fields = new List<IFieldDefinition>();
            foreach (IFieldInfo fieldInfo in this._entityTypeInfo.Fields)
            {
                // Field order here sets the field order of the generated type.
                fields.Add(new FieldDefinition { FieldName = fieldInfo.Name, FieldType = Metadata.XmlDataTypes.ToDotNetType(fieldInfo.DdiType, fieldInfo.Nullable) });
            }

            // i only ever takes the value 0, so the body runs once: the handler is attached and a
            // single type is generated.
            for (int i = 0; i < 1; i++)
            {
                TypeGenerator tg = new CustomTypeGenerator(_nameSpace, _entityTypeInfo.Name, fields);
                if (i == 0)
                {
                    tg.OnCodeGenerated += new TypeGenerator.OnCodeGeneratedEventHandler(tg_OnCodeGenerated);
                }
                typeInformation = tg.GenerateType();
            }

            return typeInformation;
        }

        private void tg_OnCodeGenerated(object sender, TypeGenerator.OnCodeGeneratedEventArgs args)
        {
            // Skips raising the event when nothing is subscribed.
            if (this.OnCodeGenerated != null)
            {
                // The as-cast gives a null TypeGenerator if the sender is not a TypeGenerator.
                this.OnCodeGenerated(this, new OnCodeGeneratedEventArgs { TypeGenerator = sender as TypeGenerator, Code = args.Code });
            }
        }

        public class OnCodeGeneratedEventArgs
        {
            public TypeGenerator TypeGenerator { get; set; }
            public string Code { get; set; }
        }

        public delegate void OnCodeGeneratedEventHandler(object sender, OnCodeGeneratedEventArgs args);

        private class CustomTypeGenerator : ZalviRo.Linq.Dynamic.TypeGenerator
        {
            public CustomTypeGenerator(string nameSpace, string className, IList<IFieldDefinition> fieldsDefinition)
                : base(nameSpace, className, fieldsDefinition)
            {

            }

            /// <summary>
            /// Characters that cannot start an identifier and characters that cannot appear inside
            /// one are encoded the same way.
            /// </summary>
            protected override string GetNonIdentifierStartCharReplacement(char c)
            {
                return PowerQueryODataIdentifier.EncodeChar(c);
            }

            protected override string GetNonIdentifierPartCharReplacement(char c)
            {
                return PowerQueryODataIdentifier.EncodeChar(c);
            }
        }
    }
}
