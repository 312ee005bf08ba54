/*
 * Turns a parsed BMEcat product into an ACADeCatalogEntity, driven by the category configuration
 * cached for the product's feature system name. The static constructor scans this assembly once
 * for concrete ACADeCatalogEntity types carrying EclassMappableAttribute and stores them in a
 * read-only map. CreateEntity logs the product and hands off to CreateEntityWithConfig. That
 * method initializes the entity from the matching category and attaches a 3D symbol file name when
 * the file exists.
 */
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Importer.Constants;
using Autodesk.Electrical.Eclass.Importer.Models.DbEntities;
using Autodesk.Electrical.Eclass.Importer.Models.Parsing;
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;
using Autodesk.Electrical.Eclass.Importer.Utils.ConfigHelpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Autodesk.Electrical.Eclass.Importer.Utils.Creators
{
    internal class ACADeEntityCreator
    {
        private static readonly ReadOnlyDictionary<Type, EclassMappableAttribute> _categories;

        /// <summary>
        /// A failure is logged and rethrown, so the type fails to initialize and every later use of
        /// this class throws TypeInitializationException.
        /// </summary>
        static ACADeEntityCreator()
        {
            try
            {
                var categories = new Dictionary<Type, EclassMappableAttribute>();
                var entityTypes = Assembly.GetExecutingAssembly().GetTypes()
                    .Where(p => typeof(ACADeCatalogEntity).IsAssignableFrom(p) && !p.IsAbstract);

                foreach (var type in entityTypes)
                {
                    // inherit is true, so a subclass also picks up the attribute declared on its
                    // base class.
                    var attr = type?.GetCustomAttributes(typeof(EclassMappableAttribute), true)
                        ?.FirstOrDefault() as EclassMappableAttribute;
                    if (attr != null)
                    {
                        categories[type] = attr;
                    }
                }

                _categories = new ReadOnlyDictionary<Type, EclassMappableAttribute>(categories);
            }
            catch (Exception ex)
            {
                Common.Logger.Error(ex, "Unable to initialize ACADeEntityCreator. BMEcat->ACADe conversion will not work.");
                throw;
            }
        }

        public static ACADeCatalogEntity? CreateEntity(BMEcatProduct product, string category, string? symbol3D = null)
        {
            Logger.Info($"Converting from BMEcat product to ACADe entity. Product: {product.Details}");
            return CreateEntityWithConfig(product, category, symbol3D);
        }

        private static ACADeCatalogEntity? CreateEntityWithConfig(BMEcatProduct product, string categoryName, string? symbol3D = null)
        {
            // Throws EclassImportException when the version has not been cached; it is not caught
            // here. Category names compare case-sensitively.
            var categoryConfig = EclassMappings.GetCategoryConfig(product.FeatureSystem.FeatureSystemName)
                    .FirstOrDefault(x => string.Equals(x.CategoryName, categoryName));

            // An entity is returned even when no category matches; in that case it skips
            // Initialize.
            var sourceEntity = new ACADeCatalogEntity();

            // Initialize from product and category config
            if (categoryConfig is not null && categoryConfig.Properties is not null)
            {
                sourceEntity.Initialize(product, categoryConfig);
            }

            if (!string.IsNullOrWhiteSpace(symbol3D) && System.IO.File.Exists(symbol3D))
            {
                // Only the file name is stored, not the directory.
                sourceEntity?.SetSymbol3D(Path.GetFileName(symbol3D));
            }

            return sourceEntity;
        }
    }
}
