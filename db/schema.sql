create table registration (app_no varchar(20), roll_no varchar(20));
create table stdphoto (app_no varchar(20), photo image, m_photo image, g_photo image);
create table collinfo (principal_sign image);
create table Vehicle_Insurance (Veh_ID varchar(20), Reg_Photo image, v_right image, v_other2 image);
create table VisitorsPhoto (VisitorID varchar(20), VisitorPhoto image);
