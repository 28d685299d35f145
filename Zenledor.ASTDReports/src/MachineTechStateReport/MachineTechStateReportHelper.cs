/*
 * Builds an unprepared FastReport document for a machine's technical state on a portrait page with
 * a page-number footer. The page holds header text blocks, a sign band and an optional centred
 * machine picture. Then, for every group, it adds a group box band, a two-column table per
 * subgroup and a three-column messages table when messages exist. Tables are created with template
 * rows only; each is stored in m_TableData with its data object, and the shared table_ManualBuild
 * handler fills and prints those rows once per item when the report is prepared. StartReport calls
 * AlignComponents before printing begins.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using FastReport;
using FastReport.Engine;
using FastReport.Export.Pdf;
using FastReport.Table;
using FastReport.Utils;
using System.Windows.Forms;
using Zenledor.ASTDReports;

namespace Zenledor.ASTDReports.MachineTechStateReport
{
  internal class MachineTechStateReportHelper : ReportsHelper
  {
    /// <summary>
    /// Year-first pattern with a 24-hour clock, applied to the occurred and confirmed columns of
    /// the messages table.
    /// </summary>
    private readonly string DateTimeMessageFormat = "yyyy.MM.dd HH:mm:ss";

    /// <summary>
    /// These names are registered as styles in CreateStyles and assigned to the message caption and
    /// cells, so both uses must keep the same strings.
    /// </summary>
    private readonly string StyleMsgTableCell    = "StyleMesgTableCell";
    private readonly string StyleMsgTableCaption = "StyleMesgTableCaption";

    /// <summary>
    /// Links each table to the subgroup or messages object it prints; table_ManualBuild looks up
    /// its sender here, and a table missing from the map prints nothing.
    /// </summary>
    private IDictionary<RObjectTable, object> m_TableData =
      new Dictionary<RObjectTable, object>();
    private MachineTechStateReportDO m_MachineReportDO;

    /// <summary>
    /// Objects are added in this order: page, header blocks, sign band, picture, then group
    /// sections. The returned report is not prepared, so the caller must call Prepare, which raises
    /// StartReport and every table's ManualBuild.
    /// </summary>
    public Report CreateReport( MachineTechStateReportDO machineReportDO )
    {
      m_MachineReportDO = machineReportDO;

      Report report = new Report();

      report.StartReport += new EventHandler( report_StartReport );

      report.Styles = CreateStyles();

      ReportCommonSettings rptSettings = new ReportCommonSettings();
      rptSettings.PaperLandscape = false;
      // The total page count is only known after a second pass, so it is shown only when the
      // report runs with DoublePass.
      rptSettings.IncludeTotalPagesNumber = report.DoublePass;

      ReportPage reportPage = CreateReportPage( report, rptSettings );

      RepObjCreateParams textObjParams = new RepObjCreateParams();
      textObjParams.m_Page = reportPage;

      UserDataText textData = new UserDataText();
      // Подготовка шапки отчета
      textData.m_Text = string.Format(
          ResourceLoaderStr.GetString( "MachineReportHeaderFmt" ),
          machineReportDO.CompanyName,
          machineReportDO.PlantName,
          machineReportDO.ShopName );

      textObjParams.m_Style = StyleHeaderReportHeader;
      CreateTextObject( textObjParams, textData, true );

      // Подготовка названия системы
      textData = new UserDataText();
      textData.m_Text = machineReportDO.SystemName;

      textObjParams.m_Style = StyleHeaderSystemName;
      TextObject textObject = CreateTextObject( textObjParams, textData, true );

      // Top is moved after creation so this block sits TextBlockOffset below the top of its band,
      // leaving a gap under the header.
      textObject.Top = TextBlockOffset;

      // Подготовка названия отчета и модели машины
      textData = new UserDataText();
      textData.m_Text = string.Format(
        ResourceLoaderStr.GetString( "MachineReportNameFmt" ),
        machineReportDO.ReportName,
        machineReportDO.MachineModel,
        machineReportDO.MachineId );

      textObjParams.m_Style = StyleHeaderReportName;
      textObject = CreateTextObject( textObjParams, textData, true );

      textObject.Top = TextBlockOffset;

      // Формирование знаков снизу отчета
      textObjParams.m_Style = StyleSign;
      CreateSignDataBand( textObjParams );

      // Картинка машины
      if( machineReportDO.MachineModelPicture != null )
      {
        textObjParams.m_Style = String.Empty;
        DataBand dataBand = CreateDataBand( textObjParams );

        PictureObject picture = new PictureObject();

        // The Image belongs to the caller's data object, so the PictureObject must not dispose it
        // when the report is disposed.
        picture.ShouldDisposeImage = false;

        picture.Top = TextBlockOffset;
        picture.SizeMode = PictureBoxSizeMode.AutoSize;
        picture.Image = machineReportDO.MachineModelPicture;

        dataBand.Objects.Add( picture );

        // MaxWidth caps the auto-sized picture at the band width, and a narrower picture is
        // centred; for example, with a band of 700 and a picture of 500, Left is 100.
        picture.MaxWidth = dataBand.Width;

        if( picture.Width < dataBand.Width )
        {
          picture.Left = (dataBand.Width - picture.Width) / 2;
        }
      }

      
      // Each group yields its group box band, then one table per subgroup, then the messages
      // table, so messages print after the group's subgroups.
      foreach( MachineTechStateReportGroupDO groupDO in m_MachineReportDO.Groups )
      {
        textObjParams.m_Style = StyleGroupBox;

        textData = new UserDataText();
        textData.m_Text = groupDO.Name;

        CreateGroupBoxDataBand( textObjParams, textData );

        foreach( MachineTechStateReportSubgroupDO subgroupDO in groupDO.Subgroups )
        {
          AddSubgroupTableElement( reportPage, subgroupDO );
        }

        AddMessagesTableElement( reportPage, groupDO.Messages );
      }

      return report;
    }

    private ReportPage CreateReportPage( Report report, ReportCommonSettings settings )
    {
      ReportPage reportPage = new ReportPage();
      ApplyPageLayout( reportPage, settings );

      report.Pages.Add( reportPage );

      RepObjCreateParams createParams = new RepObjCreateParams();
      createParams.m_Page = reportPage;
      createParams.m_Style = StylePageNumber;

      // Подготовка нижнего колонтитула
      RObjectPageFooterBand pageFooterBand = new RObjectPageFooterBand( createParams );
      pageFooterBand.Name = "PageFooter";
      pageFooterBand.Style = StylePageNumber;
      // The footer spans the printable width of the page just laid out.
      pageFooterBand.Width = createParams.GetPrintWidth_px();

      pageFooterBand.IncludeFirstPageNumber = settings.IncludeFirstPageNumber;
      pageFooterBand.IncludeTotalPagesNumber = settings.IncludeTotalPagesNumber;

      reportPage.PageFooter = pageFooterBand;

      return reportPage;
    }

    private void ApplyPageLayout( ReportPage page, ReportCommonSettings settings )
    {
      // Landscape swaps the paper dimensions, so a size of 210 by 297 becomes width 297 and height
      // 210; margins are copied unchanged.
      SizeF paperSizeF = GetPaperSizeF( settings.PaperKind );
      page.Landscape = settings.PaperLandscape;
      if( page.Landscape )
      {
        page.PaperWidth = paperSizeF.Height;
        page.PaperHeight = paperSizeF.Width;
      }
      else
      {
        page.PaperWidth = paperSizeF.Width;
        page.PaperHeight = paperSizeF.Height;
      }
      page.LeftMargin = settings.PaperLeftMargin;
      page.RightMargin = settings.PaperRightMargin;
      page.TopMargin = settings.PaperTopMargin;
      page.BottomMargin = settings.PaperBottomMargin;
    }

    private void AddSubgroupTableElement( ReportPage reportPage,
      MachineTechStateReportSubgroupDO subgroup )
    {
      RepObjCreateParams createParams = new RepObjCreateParams();
      createParams.m_Page = reportPage;
      createParams.m_Style = StyleTable;

      DataBand dataBand = CreateDataBand( createParams );

      RObjectTable table = new RObjectTable();

      table.Top = TextBlockMiddleOffset;
      table.Left = GroupBoxItemsOffset;
      // The table is indented by GroupBoxItemsOffset and narrowed by the same amount, so its right
      // edge meets the band's.
      table.Width = dataBand.Width - table.Left;
      dataBand.Objects.Add( table );

      // The table is registered here so that table_ManualBuild can find which subgroup this table
      // prints.
      m_TableData[table] = subgroup;

      table.ColumnCount = 2;
      // A single template row is enough, because ManualBuild refills and prints it once per
      // parameter.
      table.RowCount = 1;

      // The name column gets 65 percent of the width and the value column 35.
      table.ColumnsWidthRatio = new List<float>() { 65f, 35f }.ToArray();

      for( int row = 0; row < table.RowCount; row++ )
      {
        table.Rows[ row ].AutoSize = true;
        
        for( int col = 0; col < table.ColumnCount; col++ )
        {
          TableCell cell = table[ col, row ];

          cell.Style = StyleTableCell;
          cell.VertAlign = VertAlign.Center;
          cell.HorzAlign = ( col == 0 ) ? HorzAlign.Left : HorzAlign.Center;
          // With expressions off and no brackets, cell text containing brackets is printed
          // literally instead of being evaluated.
          cell.AllowExpressions = false;
          cell.Brackets = string.Empty;
        }
      }

      table.ManualBuild += new EventHandler( table_ManualBuild );
    }

    private void AddMessagesTableElement( ReportPage reportPage,
      MachineTechStateReportMessagesDO messages )
    {
      // With an empty list, neither the caption nor the table is created.
      if( messages.List.Count <= 0 ) return;

      RepObjCreateParams createParams = new RepObjCreateParams();
      createParams.m_Page = reportPage;
      createParams.m_Style = StyleMsgTableCaption;

      TextObject textObj = CreateTextObject( createParams,
        new UserDataText( ResourceLoaderStr.GetString( "MachineTechStateReportMsgTableCaption" ) ),
        true );

      textObj.Top = TextBlockMiddleOffset;
      textObj.Left = GroupBoxItemsOffset;
      // The caption is created inside its own data band, and its width is trimmed by its left
      // offset so it ends at the band's right edge.
      textObj.Width = ((DataBand)textObj.Parent).Width - textObj.Left;

      createParams = new RepObjCreateParams();
      createParams.m_Page = reportPage;
      createParams.m_Style = StyleTable;

      DataBand dataBand = CreateDataBand( createParams );

      RObjectTable table = new RObjectTable();

      table.Left = GroupBoxItemsOffset;
      table.Width = dataBand.Width - table.Left;
      // Row 0 is the header; FixedRows with RepeatHeaders lets it reprint on each page the table
      // spans, while row 1 is the template for messages.
      table.RepeatHeaders = true;
      table.RowCount = 2;
      table.FixedRows = 1;

      dataBand.Objects.Add( table );

      m_TableData[table] = messages;

      table.ColumnCount = 3;
      for( int col = 0; col < table.ColumnCount; col++ )
      {
        // Header texts come from resource keys ending in 1, 2 and 3.
        table[ col, 0 ].Text = ResourceLoaderStr.GetString( "MachineTechStateReportMsgTableCol" + (col + 1).ToString() );
      }

      table.ColumnsWidthRatio = new List<float>() { 20f, 20f, 60f }.ToArray();

      for( int row = 0; row < table.RowCount; row++ )
      {
        table.Rows[row].AutoSize = true;

        for( int col = 0; col < table.ColumnCount; col++ )
        {
          TableCell cell = table[col, row];

          cell.Style = StyleMsgTableCell;

          cell.VertAlign = VertAlign.Center;
          // Only the message-text cell of the template row is left-aligned; times and all header
          // cells are centred.
          cell.HorzAlign = (row == 1 && col == 2) ? HorzAlign.Left : HorzAlign.Center;
          cell.AllowExpressions = false;
          cell.Brackets = string.Empty;
        }
      }

      table.ManualBuild += new EventHandler( table_ManualBuild );
    }

    private FastReport.StyleCollection CreateStyles()
    {
      StyleCollection rptStyles = new StyleCollection();

      StyleExt style;

      // Заголовок отчета
      style = CreateTextBlockStyle( rptStyles, StyleHeaderReportHeader, true, 0 );
      style.TextAlignment = TextAlignment.Center;
      style.ApplyBorder = true;
      style.Border.Lines = BorderLines.All;
      style.Border.Width = 1;

      style.Font = new Font( style.Font, FontStyle.Bold );

      // Название системы
      style = CreateTextBlockStyle( rptStyles, StyleHeaderSystemName, true, 0 );
      style.TextAlignment = TextAlignment.Center;


      // Название отчета
      style = CreateTextBlockStyle( rptStyles, StyleHeaderReportName, true, 0 );
      style.TextAlignment = TextAlignment.Center;
      style.Font = new Font( style.Font, FontStyle.Bold );

      // Знаки Отчет составил/Отчет проверил
      style = CreateTextBlockStyle( rptStyles, StyleSign, true, 0 );
      style.TextAlignment = TextAlignment.Center;
      style.Font = new Font( style.Font.FontFamily, 10 );

      style = CreateTableCellStyle( rptStyles, StyleTableCell );
      style.Font = new Font( style.Font.FontFamily, 10 );

      style = CreateTextBlockStyle( rptStyles, StyleMsgTableCaption, true, 20f );

      style = CreateTableCellStyle( rptStyles, StyleMsgTableCell );
      style.Font = new Font( style.Font.FontFamily, 8 );

      CreatePageNumberStyle( rptStyles );

      return rptStyles;
    }

    private void report_StartReport( object sender, EventArgs e )
    {
      Report report = (Report)sender;
      // This runs when preparation starts, after every object has been added by CreateReport.
      AlignComponents( report );
    }

    private void table_ManualBuild( object sender, EventArgs e )
    {
      RObjectTable table = (RObjectTable)sender;
      ReportEngine engine = table.Report.Engine;

      // Tables not registered by this helper are skipped.
      if( !m_TableData.ContainsKey( table ) ) return;

      object data = m_TableData[ table ];

      // Default colours are read from cell (0,0) before anything changes them, so items without
      // their own colours fall back to them; in the messages branch this must happen before the
      // caption shading is applied.
      Color defColor = table[ 0, 0 ].FillColor;
      Color textColor = table[ 0, 0 ].TextColor;

      if( data is MachineTechStateReportSubgroupDO )
      {
        MachineTechStateReportSubgroupDO subgroup = (MachineTechStateReportSubgroupDO)data;

        foreach( MachineTechStateReportPrameterDO prDO in subgroup.Prameters )
        {
          // Empty names and values become a single space, so the cell never prints empty text.
          table[ 0, 0 ].Text = string.IsNullOrEmpty( prDO.Name ) ? " " : prDO.Name;
          table[ 1, 0 ].Text = string.IsNullOrEmpty( prDO.Value ) ? " " : prDO.Value;

          TableCell cell = table[ 1, 0 ];

          // Color.Empty in the data means no override, and the default is restored so the previous
          // parameter's colour does not carry over.
          if( !prDO.BackColor.IsEmpty ) cell.FillColor = prDO.BackColor;
          else cell.FillColor = defColor;

          if( !prDO.ForeColor.IsEmpty ) cell.TextColor = prDO.ForeColor;
          else cell.TextColor = textColor;

          // PrintRow followed by PrintColumns emits one copy of the template row with its current
          // contents; repeating this per parameter builds the table.
          table.PrintRow( 0 );
          table.PrintColumns();
        }
        return;
      }

      if( data is MachineTechStateReportMessagesDO )
      {
        int row = 0;
        // The header row is made bold and shaded light grey before it is printed.
        Color captionColor = Color.FromArgb( 225, 225, 225 );

        for( int col = 0; col < table.ColumnCount; col++ )
        {
          TableCell cell = table[ col, row ];

          cell.Font = new Font( cell.Font, FontStyle.Bold );
          cell.FillColor = captionColor;
        }

        // This prints the FixedRows header rows; afterwards row equals FixedRows, which is 1, the
        // template row reused for every message.
        for( ; row < table.FixedRows; row++ )
        {
          table.PrintRow( row );     // print caption row
          table.PrintColumns();
        }

        MachineTechStateReportMessagesDO messages =
          (MachineTechStateReportMessagesDO)data;

        foreach( MachineTechStateReportMessageDO msgDO in messages.List )
        {
          // DateTime.MinValue marks a missing time, which prints as a blank.
          table[ 0, row ].Text = msgDO.Occured == DateTime.MinValue ? " " :
            msgDO.Occured.ToString( DateTimeMessageFormat );
          table[ 1, row ].Text = msgDO.Confirmed == DateTime.MinValue ? " " :
            msgDO.Confirmed.ToString( DateTimeMessageFormat );
          table[ 2, row ].Text = string.IsNullOrEmpty( msgDO.Message ) ? " " :
            msgDO.Message;

          // All three cells take the message's colours, so the whole row is tinted alike.
          for( int col = 0; col < 3; col++ )
          {
            TableCell cell = table[ col, row ];

            if( !msgDO.BackColor.IsEmpty ) cell.FillColor = msgDO.BackColor;
            else cell.FillColor = defColor;

            if( !msgDO.ForeColor.IsEmpty ) cell.TextColor = msgDO.ForeColor;
            else cell.TextColor = textColor;
          }

          table.PrintRow( row );
          table.PrintColumns();
        }
      }
    }
  }
}
