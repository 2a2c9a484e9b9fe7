/*
 * Singleton IEditorFactory that turns a ViewMeta node into a scheme editor form and passes the
 * container on to it. Any other node type yields null, so callers must check the result.
 */
using Scada.Admin.Interfaces;
using Scada.CustomDataExt.Models;
using DryIoc;
using System.Windows;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Extensions;
using XvisualCommon.Interfaces;
using Scada.Admin.Extensions.ExtSchemeEditor.Forms;
using Scada.Admin.Extensions.ExtSchemeEditor;

namespace SelroTor.Commons;

[RegisterAsService(Lifetime.Singleton, typeof(IEditorFactory))]
public class FrmSchemeEditorFactory : IEditorFactory
{
    private IContainer _container;

	public FrmSchemeEditorFactory(IContainer container)
	{
        _container = container;
	}

    public IChildForm CreateEditor(object node)
    {
        if (node is ViewMeta view)
        {
            return new FrmSchemeEditor(view, _container);
        }

        return null;
    }
}
