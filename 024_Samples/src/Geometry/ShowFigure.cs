/*
 * Displays one SdoGeometry on a scaled 0-to-15 grid and lets the user build or extend it with the
 * mouse. Paint draws the axes, which also fixes the scale, then walks the element-info triplets
 * (offset, etype, interpretation) and hands each one to a Draw helper that reads the ordinates. A
 * context-menu choice sets the pending operation. MouseDown collects the clicks, converts pixels
 * back to figure units with the same scale and passes them to SaveFigure, which grows the
 * element-info and ordinate arrays and updates the GType, while MouseMove draws a preview between
 * clicks. The Figure property converts between the 1-based offsets of SDO_GEOMETRY and the 0-based
 * offsets kept inside.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

#region Namespace Samples.Geometry
namespace Samples.Geometry
{
/// <summary>
/// User control whose visible state is the geometry held in figure plus the fields tracking a click
/// in progress; outside code reaches it through Figure, Clear and Modified.
/// </summary>
public class ShowFigure : System.Windows.Forms.UserControl
{
	#region Constants and auto generated code
	/// <summary>
	/// Message of the exception Paint throws for a GType outside 1 to 7 or an etype it has no case
	/// for.
	/// </summary>
	private const string UnsupportedFormat="Unsupported SDO_GEOMETRY format.";
	
	private System.Windows.Forms.ContextMenu contextMenu;
	private System.Windows.Forms.MenuItem menuItem1;
	private System.Windows.Forms.MenuItem menuItem2;
	private System.Windows.Forms.MenuItem menuItem3;
	private System.Windows.Forms.MenuItem menuItem4;
	private System.Windows.Forms.MenuItem menuItem5;
	private System.Windows.Forms.MenuItem menuItem7;
	private System.Windows.Forms.MenuItem menuItem8;
/// <summary> 
/// Required designer variable.
/// </summary>
	private System.ComponentModel.Container components = null;
	private System.Windows.Forms.MenuItem menuItem6;

	public ShowFigure()
	{
		InitializeComponent();
	}

	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	private void InitializeComponent()
	{
		this.contextMenu = new System.Windows.Forms.ContextMenu();
		this.menuItem1 = new System.Windows.Forms.MenuItem();
		this.menuItem2 = new System.Windows.Forms.MenuItem();
		this.menuItem3 = new System.Windows.Forms.MenuItem();
		this.menuItem4 = new System.Windows.Forms.MenuItem();
		this.menuItem5 = new System.Windows.Forms.MenuItem();
		this.menuItem6 = new System.Windows.Forms.MenuItem();
		this.menuItem7 = new System.Windows.Forms.MenuItem();
		this.menuItem8 = new System.Windows.Forms.MenuItem();
		// 
		// contextMenu
		// 
		this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]	{
			this.menuItem1,
			this.menuItem2,
			this.menuItem3,
			this.menuItem4,
			this.menuItem5,
			this.menuItem6,
			this.menuItem7,
			this.menuItem8});
		// 
		// menuItem1
		// 
		this.menuItem1.Index = 0;
		this.menuItem1.Text = "Add Point ";
		this.menuItem1.Click += new System.EventHandler(this.menuItemsAdd_Click);
		// 
		// menuItem2
		// 
		this.menuItem2.Index = 1;
		this.menuItem2.Text = "Add Line";
		this.menuItem2.Click += new System.EventHandler(this.menuItemsAdd_Click);
		// 
		// menuItem3
		// 
		this.menuItem3.Index = 2;
		this.menuItem3.Text = "Add Rectangle";
		this.menuItem3.Click += new System.EventHandler(this.menuItemsAdd_Click);
		// 
		// menuItem4
		// 
		this.menuItem4.Index = 3;
		this.menuItem4.Text = "Add Elipse";
		this.menuItem4.Click += new System.EventHandler(this.menuItemsAdd_Click);
		// 
		// menuItem5
		// 
		this.menuItem5.Index = 4;
		this.menuItem5.Text = "Add Line Poligon";
		this.menuItem5.Click += new System.EventHandler(this.menuItemsAdd_Click);
		// 
		// menuItem6
		// 
		this.menuItem6.Index = 5;
		this.menuItem6.Text = "Add Curve Poligon";
		this.menuItem6.Click += new System.EventHandler(this.menuItemsAdd_Click);
		// 
		// menuItem7
		// 
		this.menuItem7.Index = 6;
		this.menuItem7.Text = "-";
		// 
		// menuItem8
		// 
		this.menuItem8.Index = 7;
		this.menuItem8.Text = "Clear All";
		this.menuItem8.Click += new System.EventHandler(this.Clear_Click);
		// 
		// ShowFigure
		// 
		this.ContextMenu = this.contextMenu;
		this.Name = "ShowFigure";
		this.Size = new System.Drawing.Size(584, 280);
		this.Paint += new System.Windows.Forms.PaintEventHandler(this.ShowPicture_Paint);
		this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ShowPicture_MouseMove);
		this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShowPicture_MouseDown);

	}
	#endregion

	/// <summary>
	/// The geometry being shown and edited; when it is null only the axes are drawn. Offsets in its
	/// element info are 0-based here.
	/// </summary>
	private SdoGeometry figure;
	/// <summary>
	/// Pixels per figure unit, set on every paint by DrawSystemCoordinate and reused by the mouse
	/// handlers to turn click positions back into figure units.
	/// </summary>
	private decimal scaleX;
	private decimal scaleY;
	/// <summary>
	/// Graphics and pen of the current Paint call; the Draw helpers read these fields instead of
	/// taking parameters, so they work only while a paint is running, and MouseMove reuses the pen.
	/// </summary>
	private System.Drawing.Graphics graphics;
	private System.Drawing.Pen pen;
	/// <summary>
	/// Compound-polygon state: a 1005/2005 header sets the flag, and each following element counts
	/// up until the header's interpretation, its number of sub-elements, is reached.
	/// </summary>
	private bool CompoundFlag=false;
	private int CompoundCount=0;
	private int CompoundLimit=0;
	
	#region Paint methods
	private void ShowPicture_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
	{
		graphics=e.Graphics;
		pen=new Pen(Color.Black,1);

		DrawSystemCoordinate(graphics);
		if(figure==null || figure.GetDims()!=2)
			return;

		if(figure.SdoElemInfo.Length==0)
			DrawPoint(figure.SdoPoint.X,figure.SdoPoint.Y);
		else
		{
			switch(figure.GetGType())
			{
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
				// Each group of three element-info values describes one element. Example: ElemInfo
				// {0,2,1, 4,1003,3} is a line starting at ordinate 0 and a rectangle starting at
				// ordinate 4.
				for(int i=0;i<figure.SdoElemInfo.Length/3;i++)
				{
					int index1=i*3;
					int offset=(int)ElemInfo[index1];
					int etype=(int)ElemInfo[index1+1];
					int interpretation=(int)ElemInfo[index1+2];
					//for optimized rectangle use next element
					if(CompoundFlag)
					{
						// The counter rises before the element is drawn, so with a header
						// interpretation of 3 the first two sub-elements see CompoundFlag true and
						// get the extended end, while the third clears it and ends at the next
						// offset.
						CompoundCount++;
						if(CompoundCount>=CompoundLimit)
							CompoundFlag=false;
					}
					switch(etype)
					{
					case 1:
						// Interpretation 0 or 1 draws one point; a larger value is read as the
						// number of x,y pairs to draw from the offset.
						if(interpretation<=1)
							DrawPoints(offset,1);
						else
							DrawPoints(offset,interpretation);
						break;
					case 2:
						if(interpretation==1)
							DrawLine(offset);
						if(interpretation==2)
							DrawArc(offset);
						break;
					// Compound line string header: it draws nothing itself, because the Figure
					// setter gave its sub-elements etype 2 and the case above draws them.
					case 4:
						break;
					case 1003:
					case 2003:
						switch (interpretation)
						{
						case 1:
						case 2:
							int endpos;
							// An element's ordinates run up to the next element's offset, or to
							// the end of the array for the last element. Inside a compound polygon
							// the end moves one x,y pair further, so each piece also takes the
							// next piece's first point.
							if(figure.SdoElemInfo.Length/3>i+1)
							{
								endpos=(int)ElemInfo[(i+1)*3];
								if(CompoundFlag)
									endpos+=2;
							}
							else
								endpos=figure.SdoOrdinate.Length;
							if(interpretation==1)
								DrawStraightPolygon(offset,endpos);
							else
								DrawCurvePolygon(offset,endpos);
							break;
						case 3:
							DrawRect(offset);
							break;
						case 4:
							DrawCircle(offset);
							break;
						}
						break;
					case 1005:
					case 2005:
						// Header of a compound polygon; the Figure setter gave its sub-elements
						// etype 1003, so the polygon case draws them.
						CompoundFlag=true;
						CompoundCount=0;
						CompoundLimit=interpretation;
						break;
					default:
						throw new Exception(UnsupportedFormat);
					}
				}
				break;
			default:
				throw new Exception(UnsupportedFormat);
			}
		}
	}

	/// <summary> Scale x and y from figure to client coordinates
	private Point ScalePoint(decimal x,decimal y)
	{
		// The figure origin sits 20 pixels right of the left edge and 20 above the bottom, and y
		// grows upward. Example at the default 584x280 size: scaleX 35 and scaleY 17, so (2,3)
		// maps to (90,209).
		return new Point((int)(x*scaleX + 20),(int)((decimal)this.Height - y*scaleY - 20));
	}

	/// <summary> Scale width and height from figure to client coordinates
	private Size ScaleSize(decimal width,decimal height)
	{
		// No offset or flip is applied, so a positive height extends downward from the point
		// ScalePoint gives; for that reason callers pass the top edge as y.
		return new Size((int)(width*scaleX),(int)(height*scaleY));
	}

	/// <summary> Scale rectangle from figure to client coordinates
	private Rectangle ScaleRectangle(decimal x,decimal y,decimal width,decimal height)
	{
		return new Rectangle(ScalePoint(x,y),ScaleSize(width,height));
	}

	/// <summary> Drow point in figure x and y coordinate
	private void DrawPoint(decimal x,decimal y)
	{
		Point p=ScalePoint(x,y);
		// A 1x1 rectangle outline serves as the point marker.
		graphics.DrawRectangle(pen,p.X,p.Y,1,1);
	}

	/// <summary> Drow points frim start position
	private void DrawPoints(int i,int count)
	{
		// Points are consecutive x,y pairs starting at ordinate index i.
		for(int j=0;j<count;j++)
			DrawPoint(Ordinate[(j*2)+i],Ordinate[(j*2)+i+1]);
	}

	/// <summary> Drow line from start position
	private void DrawLine(int i)
	{
		graphics.DrawLine(pen,ScalePoint(Ordinate[i],Ordinate[i+1]),
			ScalePoint(Ordinate[i+2],Ordinate[i+3]));
	}
	
	/// <summary> Drow arc for rectangle from start position
	private void DrawArc(int i)
	{
		decimal sy=Ordinate[i+1];
		decimal sx=Ordinate[i+2];
		decimal ex=Ordinate[i+4];
		decimal ry=Ordinate[i+3];
		// The box's top-left takes x from the second point and y from the first point; its width
		// runs to the third point's x and its height is twice the drop from the first point's y to
		// the second's; the arc then sweeps 270 degrees from 0.
		graphics.DrawArc(pen,ScaleRectangle(sx,sy,ex-sx,2*(sy-ry)),0,270);
	}

	/// <summary> Drow optimized rectangle from start position
	private void DrawRect(int i)
	{
		// Ordinates are lower-left x,y then upper-right x,y, and the upper y is passed as the top
		// edge. Example: (1,2,4,6) gives a 3 by 4 box whose top-left is at figure point (1,6).
		graphics.DrawRectangle(pen,ScaleRectangle(Ordinate[i],Ordinate[i+3],
			Ordinate[i+2]-Ordinate[i],Ordinate[i+3]-Ordinate[i+1]));
	}

	/// <summary> Drow optimized circle from start position
	private void DrawCircle(int i)
	{
		// The stored points are bottom centre, right middle and top centre, as MouseDown saves
		// them. Example: (5,1, 7,3, 5,5) gives left 5-(7-5)=3, width 4, top 5 and height 5-1=4.
		graphics.DrawEllipse(pen,ScaleRectangle(Ordinate[i]-(Ordinate[i+2]-Ordinate[i])
			,Ordinate[i+5],2*(Ordinate[i+2]-Ordinate[i]),Ordinate[i+5]-Ordinate[i+1]));
	}

	/// <summary> Drow polygon from line string from start position to start position
	private void DrawStraightPolygon(int posStart,int posEnd)
	{
		// There are (posEnd-posStart)/2 points, so an odd range drops its last value. DrawLines
		// joins them in order and does not close the shape.
		Point[] points=new Point[(posEnd-posStart)/2];
		for(int i=0;i<(posEnd-posStart)/2;i++)
		{
			points[i]=ScalePoint(Ordinate[posStart+i*2],Ordinate[posStart+i*2+1]);
		}
		graphics.DrawLines(pen,points);
	}

	/// <summary> Drow curve from curve polygon from start position to start position
	private void DrawCurvePolygon(int posStart,int posEnd)
	{
		Point[] points=new Point[(posEnd-posStart)/2];
		for(int i=0;i<(posEnd-posStart)/2;i++)
		{
			points[i]=ScalePoint(Ordinate[posStart+i*2],Ordinate[posStart+i*2+1]);
		}
		// DrawCurve draws a cardinal spline through the points rather than straight segments; the
		// rest matches DrawStraightPolygon.
		graphics.DrawCurve(pen,points);
	}

	/// <summary> Draw system coordinate
	private void DrawSystemCoordinate(Graphics graphics)
	{
		Pen penBlue=new Pen(Color.Blue,1);
		Font textstyle=new Font("Lucida Sans Unicode",7);
		Brush textcolor=new SolidBrush(Color.Blue);
		//calculate scale for 0 to 15
		scaleX=(decimal)((this.Width-50)/15);
		// Both divisions are integer before the cast, so each scale is a whole number of pixels:
		// 534/15 gives 35, not 35.6. Paint calls this before drawing the figure so the scales are
		// current.
		scaleY=(decimal)((this.Height-25)/15);
		//Draw line with hadles
		graphics.DrawLine(penBlue,20,this.Height-20,this.Width-30,this.Height-20);
		graphics.DrawLine(penBlue,20,this.Height-20,20,5);
		graphics.DrawLine(penBlue,this.Width-30,this.Height-20,this.Width-35,this.Height-15);
		graphics.DrawLine(penBlue,this.Width-30,this.Height-20,this.Width-35,this.Height-25);
		graphics.DrawLine(penBlue,20,5,25,10);
		graphics.DrawLine(penBlue,20,5,15,10);
		//mark axis x and y
		for(int i=1;i<16;i++)
		{
			// Ticks and labels for 1 to 15 are placed with ScalePoint, so they line up with the
			// scale just computed.
			Point sc=ScalePoint(i,i);
			graphics.DrawLine(penBlue,sc.X,this.Height-15,sc.X,this.Height-25);
			graphics.DrawString(i.ToString(),textstyle,textcolor,sc.X-5,this.Height-15);
			graphics.DrawLine(penBlue,15,sc.Y,25,sc.Y);
			graphics.DrawString(i.ToString(),textstyle,textcolor,0,sc.Y-7);
		}
	}
	#endregion

	#region Events
	private void Clear_Click(object sender, System.EventArgs e)
	{
		Clear();
		// Clearing counts as a change for owners watching Modified.
		Modified=true;
	}

	/// <summary>
	/// The pending menu action; it stays set between clicks, and MouseDown returns it to None when
	/// a figure is finished or on a non-left click.
	/// </summary>
	private AddFigureOperation operation=AddFigureOperation.None;
	private int mouseX;
	private int mouseY;
	/// <summary>
	/// True after the first click of a multi-click figure; mouseX and mouseY then hold the anchor,
	/// and the MouseMove preview is on.
	/// </summary>
	private bool buttonClicked=false;
	/// <summary>
	/// True once a polygon element has been started, so further clicks append ordinates to it
	/// instead of adding a new element.
	/// </summary>
	private bool isPolinom=false;

	private void menuItemsAdd_Click(object sender, System.EventArgs e)
	{
		System.Windows.Forms.MenuItem item=(System.Windows.Forms.MenuItem)sender;
		// Depends on the menu Index order set in InitializeComponent: 0 to 5 are the Add items,
		// while the separator and Clear All do not use this handler.
		switch(item.Index)
		{
		case 0:
			operation=AddFigureOperation.Point;
			break;
		case 1:
			operation=AddFigureOperation.Line;
			break;
		case 2:
			operation=AddFigureOperation.Rectangle;
			break;
		case 3:
			operation=AddFigureOperation.Elipse;
			break;
		case 4:
			operation=AddFigureOperation.LinePoligon;
			break;
		case 5:
			operation=AddFigureOperation.CurvePoligon;
			break;
		}
	}
	
	private void ShowPicture_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		MouseButtons button=e.Button;	
		// While a figure is in progress the context menu is detached, so a right click cancels the
		// operation below instead of opening the menu.
		if(buttonClicked)
			this.ContextMenu=null;
		else
			this.ContextMenu=contextMenu;

		// Clicks outside the axis area drawn by DrawSystemCoordinate are ignored.
		if(e.X<20 || e.X>(this.Width-30) ||	e.Y<5 || e.Y>(this.Height-20))
			return;
	
		if(button==MouseButtons.Left)
		{
			switch(operation)
			{
			case AddFigureOperation.Point:
				operation=AddFigureOperation.None;
				// Pixels are converted back to figure units, the inverse of ScalePoint. Example at
				// scaleX 35, scaleY 17 and Height 280: a click at (90,209) becomes (2,3).
				this.SaveFigure(2001,1,1,new decimal[]
									{(decimal)(e.X-20)/scaleX,
									(decimal)(this.Height-20-e.Y)/scaleY}
								,false);
				break;
			case AddFigureOperation.Line:
				if(!buttonClicked)
				{
					mouseX=e.X;
					mouseY=e.Y;
					buttonClicked=true;
				}
				else
				{
					buttonClicked=false;
					operation=AddFigureOperation.None;
					this.SaveFigure(2002,2,1,new decimal[]
										{(decimal)(mouseX-20)/scaleX,
										(decimal)(this.Height-20-mouseY)/scaleY,
										(decimal)(e.X-20)/scaleX,
										(decimal)(this.Height-20-e.Y)/scaleY}
									,false);
				}
				break;
			case AddFigureOperation.Rectangle:
				if(!buttonClicked)
				{
					mouseX=e.X;
					mouseY=e.Y;
					buttonClicked=true;
				}
				else
				{
					buttonClicked=false;
					operation=AddFigureOperation.None;
					this.SaveFigure(2003,1003,3,new decimal[]
										{(decimal)(mouseX-20)/scaleX,
										(decimal)(this.Height-20-e.Y)/scaleY,	//because funny orientation
										(decimal)(e.X-20)/scaleX,
										(decimal)(this.Height-20-mouseY)/scaleY}//because funny orientation
									,false);
				}
				break;
			case AddFigureOperation.Elipse:
				if(!buttonClicked)
				{
					mouseX=e.X;
					mouseY=e.Y;
					buttonClicked=true;
				}
				else
				{
					buttonClicked=false;
					operation=AddFigureOperation.None;
					// The halves use integer division: clicks at x 120 and 221 give
					// (221-120)/2=50, so the centre lies 150 pixels past the axis. The three
					// points are bottom centre, right middle and top centre, which DrawCircle
					// reads back.
					this.SaveFigure(2003,1003,4,new decimal[]
										{
										(decimal)(mouseX-20+(e.X-mouseX)/2)/scaleX,
										(decimal)(this.Height-20-e.Y)/scaleY,
										(decimal)(e.X-20)/scaleX,
										(decimal)(this.Height-20-mouseY-(e.Y-mouseY)/2)/scaleY,
										(decimal)(mouseX-20+(e.X-mouseX)/2)/scaleX,
										(decimal)(this.Height-20-mouseY)/scaleY,}
									,false);
				}
				break;
			case AddFigureOperation.CurvePoligon:
				if(!buttonClicked)
				{
					mouseX=e.X;
					mouseY=e.Y;
					buttonClicked=true;
				}
				else
				{
					// The first segment saves both the anchor and the click as a new element;
					// later clicks add only the new point, and the anchor moves to it so the
					// preview starts there.
					if(!isPolinom)
					{
						this.SaveFigure(2003,1003,2,new decimal[]
											{(decimal)(mouseX-20)/scaleX,
											(decimal)(this.Height-20-mouseY)/scaleY,
											(decimal)(e.X-20)/scaleX,
											(decimal)(this.Height-20-e.Y)/scaleY}
										,true);
					}
					else
					{
						this.SaveFigure(2003,1003,2,new decimal[]
											{(decimal)(e.X-20)/scaleX,
											(decimal)(this.Height-20-e.Y)/scaleY}
										,true);
					}
					mouseX=e.X;
					mouseY=e.Y;
				}
				break;
			case AddFigureOperation.LinePoligon:
				if(!buttonClicked)
				{
					mouseX=e.X;
					mouseY=e.Y;
					buttonClicked=true;
				}
				else
				{
					if(!isPolinom)
					{
						this.SaveFigure(2003,1003,1,new decimal[]
											{(decimal)(mouseX-20)/scaleX,
											(decimal)(this.Height-20-mouseY)/scaleY,
											(decimal)(e.X-20)/scaleX,
											(decimal)(this.Height-20-e.Y)/scaleY}
										,true);
					}
					else
					{
						this.SaveFigure(2003,1003,1,new decimal[]
											{(decimal)(e.X-20)/scaleX,
											(decimal)(this.Height-20-e.Y)/scaleY}
										,true);
					}
					mouseX=e.X;
					mouseY=e.Y;
				}
				break;
			}
		}
		else
		{
			// Any non-left button ends the current operation, including an open polygon.
			operation=AddFigureOperation.None;
			buttonClicked=false;
			isPolinom=false;
		}
		// Repaints so the saved element appears and any preview is erased.
		this.Refresh();
	}
	#endregion

	#region Public methods
	public void Clear()
	{
		figure=null;
		// Only requests a repaint; Modified is set by Clear_Click, not here.
		this.Invalidate();
	}
	#endregion

	[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public SdoGeometry Figure
	{
		get
		{
			// Edits go to the object built by the SdoGeometry constructor: offsets go back to
			// 1-based, and the sub-elements of a 1005/2005 header get etype 2 again. Example:
			// internal {0,1005,2, 0,1003,1, 4,1003,2} is returned as {1,1005,2, 1,2,1, 5,2,2}.
			SdoGeometry _figure=new SdoGeometry(figure);
			for(int i=0;i<_figure.SdoElemInfo.Length/3;i++)
				_figure.SdoElemInfo[i*3]++;	//Hack due to paramert offset in SDO_GEOMETRY is 1 based 
			for(int i=0;i<_figure.SdoElemInfo.Length/3;i++)
				if(_figure.SdoElemInfo[i*3+1]==1005 || _figure.SdoElemInfo[i*3+1]==2005)
					for(int j=i+1;j<=i+(int)_figure.SdoElemInfo[i*3+2];j++)
						_figure.SdoElemInfo[1+j*3]=2;
			return _figure;
		}
		set
		{
			// The assigned object itself is stored, and its element-info array is rewritten in
			// place: offsets become 0-based and compound sub-elements get the etypes Paint
			// handles.
			figure=value;
			//Hack begin
			if(value!=null && figure.SdoElemInfo.Length>0)
			{
				for(int i=0;i<figure.SdoElemInfo.Length/3;i++)
				{
					int pos=i*3;
					ElemInfo[pos]--;
					switch((int)ElemInfo[pos+1])
					{
					case 4:
						// After a compound line string header (etype 4), the header's
						// interpretation value of elements from i+1 on are given etype 2. This makes Paint
						// draw them as plain line or arc pieces.
						for(int j=i+1;j<i+(int)ElemInfo[pos+2]+1;j++)
							ElemInfo[1+j*3]=2;
						break;
					case 1005:
					case 2005:
						// Sub-elements of a compound polygon become 1003, so Paint draws them with
						// its polygon case and extends their end while CompoundFlag is set.
						for(int j=i+1;j<i+(int)ElemInfo[pos+2]+1;j++)
							ElemInfo[1+j*3]=1003;
						break;
					}
				}
			}
			//Hack end
		}
	}
	
	#region Modified flag
	bool modified=false;
	[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Modified
	{
		get{return modified;}
		set{modified=value;}
	}
	#endregion

	#region Save figure

	private void SaveFigure(int gtype,int type1,int type2,decimal[] points,bool bPol)
	{
		// Set before any array changes; nothing in this class sets Modified back to false.
		modified=true;
		int arrayLength=points.Length;
		if(figure!=null)
		{
			// A figure holding only SdoPoint becomes a two-element figure: the point becomes
			// element (0,1,1), and the new element starts at ordinate 2.
			if(figure.SdoElemInfo.Length==0 && figure.SdoOrdinate.Length==0 && figure.SdoPoint!=null)
			{
				// A second point makes a multipoint (5), another kind a collection (4).
				figure.SdoGType=figure.GetGType()%4==gtype%100 ? gtype+4 : gtype-gtype%100+4;
				figure.SdoSrid=0;
				Point3D p=figure.SdoPoint;
				figure.SdoElemInfo=new decimal[6];
				ElemInfo[0]=0;ElemInfo[1]=1;ElemInfo[2]=1;ElemInfo[3]=2;ElemInfo[4]=type1;ElemInfo[5]=type2;
				figure.SdoOrdinate=new decimal[2+arrayLength];
				Ordinate[0]=p.X;Ordinate[1]=p.Y;
				for(int i=0;i<arrayLength;i++)
					Ordinate[2+i]=points[i];
				if(bPol)
					isPolinom=true;
			}
			else
			{
				// A new element-info triplet is added unless a polygon is being continued; its
				// offset is the current ordinate count, so the appended points belong to it. For
				// the GType, a figure already at 6 stays at 2006 when another line is added, since
				// 6%4 is 2, and a collection at 4 never matches.
				if(isPolinom==false || bPol==false)
				{
					int len=figure.SdoElemInfo.Length;
					decimal[] temp=new decimal[len+3];
					figure.SdoElemInfo.CopyTo(temp,0);
					figure.SdoElemInfo=temp;
					ElemInfo[len]=figure.SdoOrdinate.Length;
					ElemInfo[len+1]=type1;
					ElemInfo[len+2]=type2;
					// One more element of the figure's kind gives its multi type (point 1 -> 5,
					// line 2 -> 6, polygon 3 -> 7), of another kind a collection (4).
					figure.SdoGType=figure.GetGType()%4==gtype%100 ? gtype+4 : gtype-gtype%100+4;
					if(bPol)
						isPolinom=true;
				}
				// Ordinates are appended in every case of this branch; while a polygon continues
				// only this part runs, which grows its last element.
				int len1=figure.SdoOrdinate.Length;
				decimal[] temp1=new decimal[len1+arrayLength];
				figure.SdoOrdinate.CopyTo(temp1,0);
				figure.SdoOrdinate=temp1;
				for(int i=0;i<arrayLength;i++)
					Ordinate[len1+i]=points[i];
			}
		}
		else
		{
			// The first save creates the figure with no SdoPoint and with the gtype passed in.
			figure=new SdoGeometry();
			figure.SdoGType=(decimal)gtype;
			figure.SdoSrid=0;
			figure.SdoPoint=null;
			figure.SdoElemInfo=new decimal[3];
			// The first figure always starts at offset 0 and gives the GType; each element added
			// later updates it.
			ElemInfo[0]=0;ElemInfo[1]=type1;ElemInfo[2]=type2;
			figure.SdoOrdinate=new decimal[arrayLength];
			for(int i=0;i<arrayLength;i++)
				Ordinate[i]=points[i];
			if(bPol)
				isPolinom=true;
		}
	}

	/// <summary>
	/// Shorthands that read through figure, so they can be used only while figure is not null.
	/// </summary>
	private decimal[] Ordinate
	{
		get{return figure.SdoOrdinate;}
	}

	private decimal[] ElemInfo
	{
		get{return figure.SdoElemInfo;}
	}
	#endregion

	#region Mouse move
	private void ShowPicture_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		// The preview runs only between the first and second click.
		if(!buttonClicked)
			return;
		if(e.X<20 || e.X>(this.Width-30) ||	e.Y<5 || e.Y>(this.Height-20))
			return;
		
		Graphics graf=this.CreateGraphics();
		try
		{
			switch(operation)
			{
			case AddFigureOperation.LinePoligon:
			case AddFigureOperation.CurvePoligon:
			case AddFigureOperation.Line:
				// Refresh repaints at once and erases the last preview before the new outline is
				// drawn straight on the control; the pen is the one left by the last Paint.
				this.Refresh();
				graf.DrawLine(pen,mouseX,mouseY,e.X,e.Y);
				break;
			case AddFigureOperation.Rectangle:
				this.Refresh();
				graf.DrawRectangle(pen,mouseX,mouseY,e.X-mouseX,e.Y-mouseY);
				break;
			case AddFigureOperation.Elipse:
				// The ellipse preview is skipped unless the pointer is to the right of and below
				// the anchor.
				if(e.X<=mouseX || e.Y<=mouseY)
					break;
				this.Refresh();
				graf.DrawEllipse(pen,mouseX,mouseY,e.X-mouseX,e.Y-mouseY);
				break;
			}
		}
		finally
		{
			// The Graphics from CreateGraphics is disposed here even if drawing throws.
			if(graf!=null)
				graf.Dispose();
		}
	}
	#endregion
	
	/// <summary>
	/// None is the idle state; each other value matches one Add menu item.
	/// </summary>
	private enum AddFigureOperation:int
	{
		None,
		Point,
		Line,
		Rectangle,
		Elipse,
		LinePoligon,
		CurvePoligon
	}
}
}
#endregion
