/*
 * Holds the validation mode for a session's XML document and the list of schemas it is checked
 * against. Load reads the mode, defaulting to WellForm, and refills the schema list from Schema
 * objects in the AmlParam. Save writes the mode and, when schemas exist, replaces the stored
 * Schema objects with the current list.
 */
using System.Collections.ObjectModel;
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Xml.Data;

namespace BelveNex.Plugins.Xml.Binders.Xml
{
    public class ValidateBinder:SessionControlBinder
    {
        #region Parameter
        private ValidationMode _ValidationType;

        const string PValidationType = "VALIDATIONTYPE";
        #endregion

        public ValidateBinder():base()
        {
            // Created once here. The private setter keeps the same instance for the object's
            // lifetime, so bindings to it stay valid.
            SchemaCollection = new ObservableCollection<Schema>();
        }

        #region Properties
        public ValidationMode ValidationType
        {
            get { return _ValidationType; }
            set { _ValidationType = value; RaisePropertyChanged("ValidationType"); }
        }

        public ObservableCollection<Schema> SchemaCollection { get; private set; }

        #endregion

        #region Override methods

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            ValidationType = p.GetEnum<ValidationMode>(PValidationType, ValidationMode.WellForm);
            // Cleared before refilling so a repeated Load does not duplicate schemas.
            SchemaCollection.Clear();
            foreach(var s in p.GetObjects<Schema>())
                SchemaCollection.Add(s);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PValidationType, ValidationType, false);
            // An empty list leaves this method adding and removing nothing.
            if(SchemaCollection.Count > 0)
            {
                // Only Schema objects are removed here, then the list is added back, so the stored
                // schemas match SchemaCollection exactly.
                p.RemoveObjects(typeof(Schema));
                p.AddObjects(SchemaCollection);
            }
        }

        #endregion

    }
}
